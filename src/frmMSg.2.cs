/*
 * Runs the progress and message window of a card payment flow. It drives the card-reader,
 * approval, BLE-pay and TIT controls and reads and writes the shared ComMod.Instance state. OnLoad
 * loads the settings and merchant data and hooks the Start/End work-unit handlers, which OnClosed
 * unhooks again. SelfIntegrity retries the reader initialisation and the server
 * cross-certification up to three times. ApplyResultApproval copies the approval control's reply
 * into TradeRes and wipes the card buffers. It may then issue a BLE or barcode receipt, and it
 * always ends with CallEvent_End. ESC, whether clicked or pressed, cancels every open device and
 * unhooks the device events.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Text.RegularExpressions;

using System.Windows.Forms;
using AxDravezaTITOcxLib;
using AxDravezaSlgPayOcxLib;
using AxDravezaNacfOcxLib;
using AxDravezaSCROcxLib;
using GalvaRel.Module;

namespace GalvaRel
{
    public partial class frmMSg : Form
    {
        public string gSignPadCardRead = "";

        #region 생성자
        public frmMSg()
        {
            InitializeComponent();

            // Zero means the window has no live handle yet; OnLoad stores the real handle here and
            // OnClosed sets it back to Zero.
            chkVisible = System.IntPtr.Zero;

            MsgString = "";
            ToggleDisp = false;
            strGubun = "";
            gDelayTime = 0;
            gDelayCnt = 0;
            // The form starts with no event outcome; the button, reader and approval paths later
            // set gEventChk, and ApplyResultApproval and buttonESC_Click read it.
            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
            gCardBin = "";
            gSelfCheck = "";
            gICRetMsg = "";
            gLrcReq = 0;

            AIDLen = "";
            AIDData = "";
            POSEntry = "";
        }
        #endregion

        #region [private function]

        /// <summary>
        /// The window is hidden only when gChkReaderUI is "0" and gReaderComm is anything but "CK".
        /// It is minimised and made fully transparent rather than hidden, so it keeps a handle and
        /// stays able to receive messages; every other setting shows it normally.
        /// </summary>
        private void SetFormVisibility()
        {
            if (ComMod.Instance.gChkReaderUI.Equals("0") && ComMod.Instance.gReaderComm.Equals("CK") == false)
            {
                this.WindowState = FormWindowState.Minimized;
                this.Opacity = 0;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
                this.Opacity = 1;
                this.Refresh();
            }
        }

        /// <summary>
        /// Detaches the end and error handlers of both SCR controls plus the TIT and BLE-pay end
        /// handlers, so late device callbacks no longer reach this form after a cancel.
        /// </summary>
        private void DisconnectOcxEvent()
        {
            this.DravezaSCROcx1.OnSCREnd -= new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError -= new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
            // The second SCR control uses the same handler methods as the first, so the same
            // delegates are removed from it.
            this.DravezaSCROcx2.OnSCREnd -= new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx2.OnSCRError -= new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
            this.DravezaTITOcx1.OnDravezaTITEnd -= new System.EventHandler(this.DravezaTITOcx1_OnDravezaTITEnd);
            this.DravezaSlgPayOcx1.OnSlgPayEnd -= new System.EventHandler(this.DravezaSlgPayOcx1_OnSlgPayEnd);
        }

        /// <summary>
        /// Same as DisconnectOcxEvent for the two SCR controls only, leaving the TIT and BLE-pay
        /// end handlers attached.
        /// </summary>
        private void DisconnectSCROcxEvent()
        {
            this.DravezaSCROcx1.OnSCREnd -= new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError -= new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
            this.DravezaSCROcx2.OnSCREnd -= new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx2.OnSCRError -= new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // The cancel runs if the ESC button is showing, or the flow is still at or before the
            // IC cipher stage, or no exit has started yet. Once bExitFlag is true and the flow has
            // moved past that stage with the button hidden, the click does nothing.
            if (buttonESC.Visible == true || m_eCurProgress <= ProgressCode_Msg.E_PC_MSG_IC_CIPHER || !bExitFlag)
            {
                VanMod.call_agent_log_print_rtn("buttonESC_Click", "STAT");

                // The handler removes itself first, so repeated clicks during the cancel cannot
                // run the sequence again.
                this.buttonESC.Click -= new System.EventHandler(this.buttonESC_Click);

                DisconnectOcxEvent();

                // The signature and PIN windows expose their handles through chkVisible. Each
                // handle is passed to Hook.SendESC so an open signature or PIN prompt also gets an
                // escape.
                IntPtr hFOcx = frmSign.chkVisible;
                Hook.SendESC(hFOcx);
                hFOcx = frmPin.chkVisible;
                Hook.SendESC(hFOcx);

                bExitFlag = true;
                DravezaSCROcx1.SCR_Cancel();

                // With a BLE dongle configured ("Y"), the dongle type "P" must be set before
                // DravezaSlgPay_Cancel is called; ApplyResultApproval does the same before its own
                // cancel.
                if (ComMod.Instance.gBLEDongleTypeYn.Equals("Y"))
                    DravezaSlgPayOcx1.inDongleType = "P";

                DravezaSlgPayOcx1.DravezaSlgPay_Cancel();

                // The error/timeout outcome is recorded before SCRRejectICMSG runs, so the reject
                // step and later code see the flow as cancelled.
                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_EXIT_OR_TIMEOUT;

                SCRRejectICMSG();

            }
        }

        /// <summary>
        /// Settings must be loaded before the merchant lookup, because CommerInfo_Load uses the CAT
        /// ID read from them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.SetFormVisibility();

            ComMod.Instance.Load_Ini();
            this.label_VersionNum.Text = Util.GetVarsionString();

            string strCat = ComMod.Instance.gCatID;
            // A null or blank CAT ID falls back to the terminal number; for example, gCatID "   "
            // with gTerminalNo "1234567890" loads the merchant data for "1234567890".
            if (strCat == null || strCat.Trim().Equals(""))
            {
                strCat = ComMod.Instance.gTerminalNo;
            }
            ComMod.Instance.CommerInfo_Load(strCat);

            // Publishes this window's handle, the same way frmSign and frmPin expose theirs, so
            // other code can reach the form by handle.
            chkVisible = this.Handle;

            Util.SetFormColor(this);

            // Start and End are subscribed here and unsubscribed in OnClosed, so the pair must
            // stay matched or the handlers would fire on a closed form.
            this.Start += new WorkUnitHandler(OnStart);
            this.End += new WorkUnitHandler(OnEnd);

            base.OnLoad(e);
        }

        /// <summary>
        /// The device work starts only after the form is on screen, so OnReady's status labels are
        /// visible when it runs.
        /// </summary>
        private void frmMSg_Shown(object sender, EventArgs e)
        {
            this.OnReady();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Character 27 is the escape key. It is acted on only while the ESC button is visible,
            // which is a narrower test than buttonESC_Click's own condition.
            if (e.KeyChar == (char)27)
            {
                if (this.buttonESC.Visible == true)
                {
                    this.buttonESC_Click(this, e);
                }
            }

            base.OnKeyPress(e);
        }

        /// <summary>
        /// The receipt data is cleared, the display timer stopped and the handle reset before the
        /// Start/End handlers are removed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnClosed", "STAT");

            if (tmpReceiptInfo != null)
            {
                tmpReceiptInfo.Clear();
            }

            this.tmDisp.Enabled = false;
            chkVisible = System.IntPtr.Zero;

            this.Start -= new WorkUnitHandler(OnStart);
            this.End -= new WorkUnitHandler(OnEnd);

            base.OnClosed(e);
        }



        /// <summary>
        /// True only when the token flag byte is 'Y' and the token field, once trimmed, is exactly
        /// 32 characters long; for example, 'Y' with a 31-character token returns false.
        /// </summary>
        private Boolean IsTokenRequest()
        {

            return
            ((ComMod.Instance.TradeReq.Data30_TokenYN_01.Equals((byte)('Y')) && 32 == Util.BytAry2Str(ComMod.Instance.TradeReq.Data31_Token_32).Trim().Length));
        }


        /// <summary>
        /// Sends a "VE" request of spec type "NACF3" to the integrity server and maps the result to
        /// a code. It returns 0 for reply "0000", -2 for "H001", -3 for "S001", -4 for "B001" and
        /// -5 for any other reply. It returns -1 when DRAVEZA_Approval itself returns nonzero, and
        /// in that case the reply code is not read.
        /// </summary>
        private int Cross_Certification()
        {
            VanMod.call_agent_log_print_rtn("Cross_Certification", "STAT");

            int ret = 0, chk = -1;
            DravezaNacfOcx1.Init();


            DravezaNacfOcx1.inServerIP = ComMod.Instance.SERVER_IP_INTEGRITY;
            DravezaNacfOcx1.inServerPort = ComMod.Instance.SERVER_PORT_INTEGRITY;
            DravezaNacfOcx1.inSpecType = "NACF3";
            DravezaNacfOcx1.inTranCode = "VE";
            DravezaNacfOcx1.inCatId = ComMod.commerInfo.TID;
            // The device auth value is the reader certificate number without leading spaces, then
            // '#' characters, then the agent name. The number of '#' is 16 minus what LenH reports
            // for AGT_NAME, so a 6-long name gets 10 '#' and the pad plus the name fill 16
            // positions.
            DravezaNacfOcx1.inDeviceAuthValue = Util.StringFormat("{0}{1}{2}", Util.BytAry2Str(ComMod.Instance.Reader_Info.rCertNo).TrimStart(), Util.Fill_CharToString('#', 16 - (int)Util.LenH(ref ComMod.Instance.AGT_NAME)), ComMod.Instance.AGT_NAME);



            chk = DravezaNacfOcx1.DRAVEZA_Approval();


            if (chk == 0)
            {
                VanMod.call_agent_log_print_rtn(DravezaNacfOcx1.outReplyCode, "STAT");
                if (DravezaNacfOcx1.outReplyCode.Equals("0000"))
                {
                    ret = 0;
                }
                else if (DravezaNacfOcx1.outReplyCode.Equals("H001"))
                {
                    ret = -2;
                }
                else if (DravezaNacfOcx1.outReplyCode.Equals("S001"))
                {
                    ret = -3;
                }
                else if (DravezaNacfOcx1.outReplyCode.Equals("B001"))
                {
                    ret = -4;
                }
                else
                {
                    ret = -5;
                }
            }
            else
            {
                VanMod.call_agent_log_print_rtn(Util.StringFormat("return = {0}", chk.ToString()), "STAT");
                ret = -1;
            }

            return ret;
        }

        #region [리더기 무결성 체크]
        /// <summary>
        /// Makes up to three attempts at reader init plus cross-certification. It returns true on
        /// the first full success and reports the result to ComMod.IntegrityResult either way.
        /// </summary>
        private bool SelfIntegrity()
        {
            bool rtn = false;
            int ret = 0;

            // The first SCR control's end and error handlers are detached while SCR_Init is called
            // directly here, and are attached again just before returning.
            this.DravezaSCROcx1.OnSCREnd -= new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError -= new System.EventHandler(this.DravezaSCROcx1_OnSCRError);

            // The reader status stays -1 unless an attempt fully succeeds, which sets it to 0.
            ComMod.Instance.gReaderSts = -1;

            for (int i = 0; i < 3; i++)
            {
                // Each attempt clears the control's memory and reloads the port and baud rate from
                // the settings, so a failed attempt leaves nothing behind for the next one.
                this.DravezaSCROcx1.SCR_MemClear();
                this.DravezaSCROcx1.inPadPortNo = (short)Util.Val(ref ComMod.Instance.gReaderPort); //20160111 형변환문제로 v1로 치환
                this.DravezaSCROcx1.inBaudRate = Util.Val(ref ComMod.Instance.gReaderSpeed);

                labelWaitMsg.Text =
                    Util.StringFormat("{0}{1}{2}{3}{4}", " 상호인증 및 무결성체크 중 [", (i + 1).ToString(), "/", 3.ToString(), "]");
                labelWaitMsg.Refresh();

                ret = this.DravezaSCROcx1.SCR_Init();

                if (ret == 0)
                {
                    // A successful init returns the reader identity in outSCRData: 10 characters
                    // of terminal number at offset 0, 16 of DIK number at offset 10, and 16 of
                    // certificate number at offset 26.
                    Util.ByteMemCopy(Util.S_SubString(this.DravezaSCROcx1.outSCRData, 0, 10), ComMod.Instance.Reader_Info.rTerminalNo, 0);
                    Util.ByteMemCopy(Util.S_SubString(this.DravezaSCROcx1.outSCRData, 10, 16), ComMod.Instance.Reader_Info.rDIKno, 0);
                    Util.ByteMemCopy(Util.S_SubString(this.DravezaSCROcx1.outSCRData, 26, 16), ComMod.Instance.Reader_Info.rCertNo, 0);

                    // The reader ID is the certificate number with every '#' removed; the
                    // certificate field itself keeps its padding for Cross_Certification.
                    ComMod.Instance.gReaderID = Regex.Replace(Util.BytAry2Str(ComMod.Instance.Reader_Info.rCertNo), "#", "");
                    labelWaitMsg.Text =
                        Util.StringFormat("{0}{1}{2}",
                        labelWaitMsg.Text, Environment.NewLine, "서버 조회 중 입니다.");
                    labelWaitMsg.Refresh();
                    Util.Sleep(200, true);

                    ret = this.Cross_Certification();

                    if ( ret == 0 )
                    {
                        labelWaitMsg.Text = "상호인증 및 무결성 체크 성공.";
                        labelWaitMsg.Refresh();
                        rtn = true;
                        ComMod.Instance.gReaderSts = 0;
                        Util.Sleep(400, true);
                        break;
                    }
                    else if (ret == -3 || ret == -4) // 기관정보부조회
                    {
                        ComMod.Instance.SetAgentName();
                    }
                }

                // This block runs only for a failed attempt, because success breaks out first.
                // After attempts one and two the reader is reset and the loop waits 10 seconds.
                // After the third it shows the COM port hint for 5 seconds and the loop ends.
                if (i < 2)
                {
                    labelWaitMsg.Text =
                        Util.StringFormat("{0}{1}{2}",
                        "상호인증 및 무결성 체크 실패", Environment.NewLine, "10초 후 자동 재시도");
                    labelWaitMsg.Refresh();
                    this.DravezaSCROcx1.SCR_Reset();
                    Util.Sleep(10000, true);
                }
                else
                {
                    labelWaitMsg.Text =
                        Util.StringFormat("{0}{1}{2}{3}{4}{5}",
                        "상호인증 및 무결성 체크 실패", Environment.NewLine, " IC 리더기", "통신 포트[COM", ComMod.Instance.gReaderPort, "] 확인 바랍니다....");
                    labelWaitMsg.Refresh();
                    Util.Sleep(5000, true);
                }
            }

            ComMod.IntegrityResult(rtn);

            this.DravezaSCROcx1.OnSCREnd += new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError += new System.EventHandler(this.DravezaSCROcx1_OnSCRError);

            return rtn;
        }
        #endregion

        /// <summary>
        /// Runs the key-update check synchronously and hands its return code to ShowKeyUpdateResult
        /// for display.
        /// </summary>
        private void KeyUpDateCheck()
        {
            int ret = 0;
            ret = Key_UpDate_Check_Sync();
            ShowKeyUpdateResult(ret);
        }
        #endregion

        #region [private event function]

        /// <summary>
        /// Turns the approval control's outcome into the TradeRes reply fields, then wipes the card
        /// data, optionally issues a BLE or barcode receipt, and ends the work unit. outRtn 0
        /// copies the full reply, -23 gives code "2323" (network error), and any other value gives
        /// "9998".
        /// </summary>
        private void ApplyResultApproval()
        {
            this.m_eCurProgress = ProgressCode_Msg.E_PC_MSG_AR_APPROVAL;
            String gCommand_ID = null;

            if (DravezaNacfOcx1.outRtn.Equals((Int16)0))
            {
                //====================================================== TradeRes
                //고유식별자 -> 승인 응답 시 요청 전문의 값을 에코백
                gCommand_ID = Util.BytAry2Str(ComMod.Instance.TradeReq.Command_ID);

                ComMod.Instance.TradeRes.Data03_WCC_01 = Util.Str2Byt(DravezaNacfOcx1.inWCC);
                //거래구분='07' (EMV 하이브리드형) && (결제계좌='C' || 결제계좌='c') 일 경우
                if (Util.Mid(ref POSEntry, 0, 2).Equals("07"))
                {
                    // For POS entry "07", the WCC sent to the server is replaced by "Q" in the
                    // reply when the fourth character of the reader output is 'C' or 'c'.
                    if (ComMod.Instance.strOutSCRData[3].Equals('C') || ComMod.Instance.strOutSCRData[3].Equals('c'))
                    {
                        ComMod.Instance.TradeRes.Data03_WCC_01 = Util.Str2Byt("Q");
                    }
                }

                Util.ByteMemCopy(gCardBin, ComMod.Instance.TradeRes.Data04_CardBin_06);
                //4870 20160815 // 낙찰취소거래시 기취소 응답코드에러( 5006) 에러발생
                if (ComMod.Instance.gChkReplyCodeConvert.Trim().Equals("1") && DravezaNacfOcx1.outReplyCode.Trim().Equals("5006"))
                {
                    ComMod.Instance.TradeRes.Data02_RespCode_04 = Util.Str2BytAry("0000");
                    Util.ByteMemCopy("    승    인                            ", ComMod.Instance.TradeRes.Data20_RespMsg1_40);

                    VanMod.call_agent_log_print_rtn("기취소 응답코드 정상취소로 변환", "STAT");
                }
                else
                {
                    Util.ByteMemCopy(DravezaNacfOcx1.outReplyCode, ComMod.Instance.TradeRes.Data02_RespCode_04);
                    Util.ByteMemCopy(DravezaNacfOcx1.outDisplayMsg, ComMod.Instance.TradeRes.Data20_RespMsg1_40);
                }

                Util.ByteMemCopy(DravezaNacfOcx1.outAccepterCode, ComMod.Instance.TradeRes.Data14_PurchaseCD_02);
                Util.ByteMemCopy(DravezaNacfOcx1.outAccepterName, ComMod.Instance.TradeRes.Data15_PurchaseNm_20);
                Util.ByteMemCopy(DravezaNacfOcx1.outAuthNo, ComMod.Instance.TradeRes.Data10_AapprovalNo_13);

                // With gChkIssuerCodeConvert set to "1", the issuer code passes through
                // IssuerCodeConvert together with the trimmed issuer name; otherwise the raw code
                // is copied.
                if (ComMod.Instance.gChkIssuerCodeConvert.Equals("1"))
                {
                    Util.ByteMemCopy(IssuerCodeConvert(DravezaNacfOcx1.outIssuerCode, DravezaNacfOcx1.outIssuerName.Trim()), ComMod.Instance.TradeRes.Data16_IssueCD_02);
                }
                else
                {
                    Util.ByteMemCopy(DravezaNacfOcx1.outIssuerCode, ComMod.Instance.TradeRes.Data16_IssueCD_02);
                }

                Util.ByteMemCopy(DravezaNacfOcx1.outIssuerName, ComMod.Instance.TradeRes.Data17_IssueNm_20);

                Util.ByteMemCopy(DravezaNacfOcx1.outMerchantRegNo, ComMod.Instance.TradeRes.Data18_CommerNo_20);
                Util.ByteMemCopy(DravezaNacfOcx1.outVanKey, ComMod.Instance.TradeRes.Data25_VanKey_16);
                Util.ByteMemCopy(DravezaNacfOcx1.outHashCode, ComMod.Instance.TradeRes.Data28_Token_32);
                Util.ByteMemCopy(DravezaNacfOcx1.outCardCompanyTradeNum, ComMod.Instance.TradeRes.Data30_CardCompanyTradeNum_12);

                // Only an approved reply carries a barcode field. App-card, barcode and membership
                // payments echo the request's barcode number, and BLE payments store the payload
                // followed by the service code.
                if (Util.IsEquals(ref ComMod.Instance.TradeRes.Data02_RespCode_04, "0000"))
                {
                    switch (gEventChk)
                    {
                        case EventChkCode_Msg.E_ECC_MSG_SUCCESS_APPCARD:
                        case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE:
                        case EventChkCode_Msg.E_ECC_MSG_SUCCESS_MEMBERSHIP:
                            Util.ByteMemCopy(ComMod.Instance.TradeReq.Data22_BarcodeNumber, ComMod.Instance.TradeRes.Data26_BarcodeNumber_30);
                            break;
                        case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE:
                            Util.ByteMemCopy(Util.StringFormat("{0}{1}", DravezaSlgPayOcx1.outPayloadData, DravezaSlgPayOcx1.outSvcCode), ComMod.Instance.TradeRes.Data26_BarcodeNumber_30);
                            break;
                    }
                }

                //DCCD1(DCC 결제 조회), DCCD2(DCC 결제 승인), DCCD3(DCC 결제 결과통보), DCC 결제 취소(DF)
                if (gCommand_ID.Equals("DF") || gCommand_ID.Equals("df"))
                {
                    ComMod.Instance.TradeRes.DataDCC_BrandGubun = Util.Str2Byt(DravezaNacfOcx1.outBrandGubun);
                    Util.ByteMemCopy(DravezaNacfOcx1.outExchangeRate, ComMod.Instance.TradeRes.DataDCC_ExchangeRate);
                    ComMod.Instance.TradeRes.DataDCC_ExchangeRateMinor = Util.Str2Byt(DravezaNacfOcx1.outExchangeRateMinor);
                    Util.ByteMemCopy(DravezaNacfOcx1.outInvertedRate, ComMod.Instance.TradeRes.DataDCC_InvertedRate);
                    ComMod.Instance.TradeRes.DataDCC_InvertedRateDisplayUnit = Util.Str2Byt(DravezaNacfOcx1.outInvertedRateDisplayUnit);
                    ComMod.Instance.TradeRes.DataDCC_InvertedRateMinor = Util.Str2Byt(DravezaNacfOcx1.outInvertedRateMinor);
                    Util.ByteMemCopy(DravezaNacfOcx1.outLocalAmount, ComMod.Instance.TradeRes.DataDCC_LocalAmount);
                    ComMod.Instance.TradeRes.DataDCC_LocalAmountMinor = Util.Str2Byt(DravezaNacfOcx1.outLocalMinor);
                    Util.ByteMemCopy(DravezaNacfOcx1.outLocalCode, ComMod.Instance.TradeRes.DataDCC_LocalCode);
                    Util.ByteMemCopy(DravezaNacfOcx1.outLocalCodeNumber, ComMod.Instance.TradeRes.DataDCC_LocalCodeNumber);
                    Util.ByteMemCopy(DravezaNacfOcx1.outMarkupPercentage, ComMod.Instance.TradeRes.DataDCC_MarkupPercentage);
                    ComMod.Instance.TradeRes.DataDCC_MarkupPercentageDisplayUnit = Util.Str2Byt(DravezaNacfOcx1.outMarkupPercentageDisplayUnit);
                    ComMod.Instance.TradeRes.DataDCC_ServiceProvider = Util.Str2Byt(DravezaNacfOcx1.outServiceProvider);
                }
                //DCCD1(DCC 결제 조회)
                else if (gCommand_ID.Equals("DC"))
                {
                    Util.ByteMemCopy(ComMod.Instance.TradeReq.DataDCC_DCCAuthType, ComMod.Instance.TradeRes.DataDCC_DCCAuthType);
                }

                // For these point commands the reply message is replaced by outReplyMsg1, even
                // after the 5006 conversion above, and the point amount is copied.
                if (gCommand_ID == "MQ" || gCommand_ID == "MS" || gCommand_ID == "MR" || gCommand_ID == "M3" || gCommand_ID == "M4")
                {
                    Util.ByteMemCopy(DravezaNacfOcx1.outReplyMsg1, ComMod.Instance.TradeRes.Data20_RespMsg1_40);
                    Util.ByteMemCopy(DravezaNacfOcx1.outPointAmt, ComMod.Instance.TradeRes.Data29_GreenCardPoint_40);
                }

                //거래일자
                Util.ByteMemCopy(DravezaNacfOcx1.outReplyDate, ComMod.Instance.TradeRes.Data11_TradeDate_08);
                //거래금액
                Util.ByteMemCopy(ComMod.Instance.TradeReq.Data02_Amount_08, ComMod.Instance.TradeRes.Data06_Amount_08);
                Util.ByteMemCopy(DravezaNacfOcx1.outJanAmt, ComMod.Instance.TradeRes.Data09_balance_08);

                // The point summary text in the second reply message is built only for approved
                // replies.
                if (Util.ByteArraryToString(ref ComMod.Instance.TradeRes.Data02_RespCode_04, 0, -1).Equals("0000"))
                {
                    Util.ByteMemCopy(Point_AddStr(gCommand_ID, DravezaNacfOcx1.outAddedPoint, DravezaNacfOcx1.outUsablePoint, DravezaNacfOcx1.outTotalPoint), ComMod.Instance.TradeRes.Data21_RespMsg2_80);
                }

                // When the reader output is longer than 200 characters and starts with "PI", the 6
                // characters at offset 160 are saved as the key download date and written to the
                // settings file.
                if (ComMod.Instance.strOutSCRData.Length > 200)
                {
                    if (Util.S_SubString(ComMod.Instance.strOutSCRData, 0, 2).Equals("PI"))
                    {
                        ComMod.Instance.gDnDate = Util.S_SubString(ComMod.Instance.strOutSCRData, 160, 6);
                        ComMod.Instance.ini_Save_Key_Date();
                    }
                }

                // The sequence field gets "SN" when signature data was sent, and is left empty
                // otherwise.
                Util.ByteMemCopy(DravezaNacfOcx1.inSignLen > 0 ? "SN" : "", ComMod.Instance.TradeRes.Data19_TradeSeqNo_06);
                //거래일련번호
                Util.ByteMemCopy(DravezaNacfOcx1.outTranNo, ComMod.Instance.TradeRes.Data22_TradeNum_06);

                //망취소 시 원거래일자, 원거래시간
                Util.ByteMemCopy(DravezaNacfOcx1.outTradeReqDate, ComMod.Instance.TradeRes.Data23_TradeReqDate_08);
                Util.ByteMemCopy(DravezaNacfOcx1.outTradeReqTime, ComMod.Instance.TradeRes.Data24_TradeReqTime_06);

            }
            else if (DravezaNacfOcx1.outRtn.Equals((Int16)(-(Int16)(23))))
            {
                Util.ByteMemCopy("2323", ComMod.Instance.TradeRes.Data02_RespCode_04);
                Util.ByteMemCopy("네트워크오류<재시도요망!>", ComMod.Instance.TradeRes.Data20_RespMsg1_40);
            }
            else
            {
                Util.ByteMemCopy("9998", ComMod.Instance.TradeRes.Data02_RespCode_04);
                Util.ByteMemCopy("망상오류<재시도요망!>", ComMod.Instance.TradeRes.Data20_RespMsg1_40);
            }
            //=============================================================================
            gCardBin = "";

            // The per-transaction card fields are reset so the next transaction starts clean.
            AIDLen = "";
            AIDData = "";
            POSEntry = "";

            // The shared reader buffer is overwritten in turn with NUL, 'F', 'E' and '0' fills,
            // keeping its length, and ends as all NUL characters.
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('F', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('E', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('0', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

            // The control's own output buffer is overwritten the same way, and the shared buffer
            // is re-filled after each copy, so neither keeps card data.
            this.DravezaSCROcx1.outSCRData = Util.Fill_CharToString('F', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = DravezaSCROcx1.outSCRData;
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

            this.DravezaSCROcx1.outSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            ComMod.Instance.strOutSCRData = DravezaSCROcx1.outSCRData;
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);


            Marshal.FreeHGlobal(Marshal.StringToHGlobalUni(DravezaNacfOcx1.inSafeCardICData));
            Marshal.FreeHGlobal(Marshal.StringToHGlobalUni(DravezaNacfOcx1.inSafeCardMSData));

            // The safe-card IC and MS inputs are overwritten with NUL characters of the same
            // length before they are set to empty.
            DravezaNacfOcx1.inSafeCardICData = Util.Fill_CharToString('\0', DravezaNacfOcx1.inSafeCardICData.Length);
            ComMod.Instance.strOutSCRData = DravezaNacfOcx1.inSafeCardICData;
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            DravezaNacfOcx1.inSafeCardMSData = Util.Fill_CharToString('\0', DravezaNacfOcx1.inSafeCardMSData.Length);
            ComMod.Instance.strOutSCRData = DravezaNacfOcx1.inSafeCardMSData;
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);


            DravezaNacfOcx1.Init();
            DravezaNacfOcx1.Init();	// 저보안이 상주 프로세스로 존재하므로 개별 프로세스 호출 시 2번의 Init() 해줘야 정상작동
            DravezaNacfOcx1.inSafeCardICData = "";
            DravezaNacfOcx1.inSafeCardMSData = "";

            DravezaSCROcx1.SCR_MemClear();
            DravezaSCROcx1.SCR_MemClear();	// 마찬가지로 Memory Clear 2번 해줘야 합니다

            Kislib_Cls(Util.Fill_CharToString('F', 1));
            Kislib_Cls(Util.Fill_CharToString(' ', 1));
            Kislib_Cls(Util.Fill_CharToString('\0', 1));

            #region [BLE 영수증]
            // Receipts are handled only for reader types D1, D2 and DC; any other reader type
            // leaves the receipt fields as they are.
            switch (ComMod.Instance.gReaderComm)
            {
                case "D1":
                case "D2":
                case "DC":
                    // An approved reply with BLE enabled ("1") and a reader type other than "T"
                    // fills the receipt from the request amounts and the reply fields.
                    if (Util.BytAry2Str(ComMod.Instance.TradeRes.Data02_RespCode_04).Equals("0000") && ComMod.Instance.gBLEChk.Equals("1") && !Util.IsEquals(ref ComMod.Instance.TradeReq.Data17_ReaderType, "T")) //20160803 // UI표시 안하도록 변경
                    {
                        tmpReceiptInfo.TotAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
                        tmpReceiptInfo.VatAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data03_Vat_08);
                        tmpReceiptInfo.SvcAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data04_Tip_08);

                        tmpReceiptInfo.BarCodeNumber = Util.S_SubString(ComMod.Instance.TradeRes.Data26_BarcodeNumber_30, 0, 21);
                        tmpReceiptInfo.IssuerName = Util.BytAry2Str(ComMod.Instance.TradeRes.Data17_IssueNm_20);
                        tmpReceiptInfo.ApprovalNumber = Util.BytAry2Str(ComMod.Instance.TradeRes.Data10_AapprovalNo_13);
                        // The approval time is the reply's trade date followed by the local
                        // clock's HHmmss, not a time from the server.
                        tmpReceiptInfo.ApprovalDate = Util.StringFormat("{0}{1}", Util.BytAry2Str(ComMod.Instance.TradeRes.Data11_TradeDate_08), DateTime.Now.ToString("HHmmss"));
                        // Non-digits are stripped from the instalment field, so for example " 3"
                        // becomes "3".
                        tmpReceiptInfo.Installment = Regex.Replace(Util.BytAry2Str(ComMod.Instance.TradeReq.Data01_Monthly_02), @"\D", "");
                        // Command "D2" marks the receipt as a cancel ("1"); every other command is
                        // an approval ("0").
                        if (Util.IsEquals(ref ComMod.Instance.TradeReq.Command_ID, "D2")) //취소
                        {
                            tmpReceiptInfo.TradeType = "1";
                        }
                        else //승인
                        {
                            tmpReceiptInfo.TradeType = "0";
                        }


                        // The receipt type follows gBLEReceipt and the event. "1" with a card
                        // event gives a barcode receipt built from the card BIN plus ten '*'. BLE
                        // and barcode events get their own receipt type under "1" or "0". Anything
                        // else, for example "0" with a card event, sets the receipt flag to "N".
                        if (ComMod.Instance.gBLEReceipt.Equals("1") && !gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE) && !gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE))
                        {
                            tmpReceiptInfo.BarCodeNumber = Util.StringFormat("{0}{1}", Util.BytAry2Str(ComMod.Instance.TradeRes.Data04_CardBin_06), "**********");
                            DigitalReceipt(tmpReceiptInfo, (int)SELECT_RECEIPT.BARCODE);
                        }
                        else if (ComMod.Instance.gBLEReceipt.Equals("1") && gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE))
                        {
                            DigitalReceipt(tmpReceiptInfo, (int)SELECT_RECEIPT.BLE);
                        }
                        else if (ComMod.Instance.gBLEReceipt.Equals("1") && gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE))
                        {
                            DigitalReceipt(tmpReceiptInfo, (int)SELECT_RECEIPT.BARCODE);
                        }
                        else if (ComMod.Instance.gBLEReceipt.Equals("0") && gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE))
                        {
                            DigitalReceipt(tmpReceiptInfo, (int)SELECT_RECEIPT.BLE);
                        }
                        else if (ComMod.Instance.gBLEReceipt.Equals("0") && gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE))
                        {
                            DigitalReceipt(tmpReceiptInfo, (int)SELECT_RECEIPT.BARCODE);
                        }
                        else
                        {
                            ComMod.Instance.TradeRes.Data27_ReceiptYN_01 = Util.Str2Byt("N");
                        }
                    }
                    else if (!Util.BytAry2Str(ComMod.Instance.TradeRes.Data02_RespCode_04).Equals("0000") && ComMod.Instance.gBLEChk.Equals("1") && !Util.IsEquals(ref ComMod.Instance.TradeReq.Data17_ReaderType, "T") && gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE))
                    {
                        if (ComMod.Instance.gBLEDongleTypeYn.Equals("Y"))
                        {
                            DravezaSlgPayOcx1.inDongleType = "P";
                            DravezaSlgPayOcx1.inCancelType = "1";
                        }
                        DravezaSlgPayOcx1.DravezaSlgPay_Cancel();
                    }
                    else
                    {
                        ComMod.Instance.TradeRes.Data27_ReceiptYN_01 = Util.Str2Byt("N");
                    }

                    break;

            }

            #endregion [BLE 영수증]

            // The shared reader buffer is cleared once more before CallEvent_End closes the work
            // unit.
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            CallEvent_End();
        }
        #endregion
    }
}
