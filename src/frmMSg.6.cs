/*
 * Part of frmMSg, the card-trade window: drives the reader, BLE, receipt and VAN controls for one
 * request and writes the result into ComMod.Instance.TradeRes. OnReady resets progress and the
 * countdown and raises Start. OnStart picks the job from gReaderComm, running device jobs to the
 * end (CK, SD, KD) or starting a read. strGubun names the pending reader call, gEventChk records
 * how a read ended and m_eCurProgress tracks the stage. A trade finishes through SCRRejectICMSG or
 * Draveza_Approval; CallEvent_End raises End, and OnEnd marks the work finished and closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GalvaRel
{
    public partial class frmMSg : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonESC;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.Label labelStr;
        private System.Windows.Forms.Label labelWaitMsg;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer tmDisp;
        private AxDravezaTITOcxLib.AxDravezaTITOcx DravezaTITOcx1;
        private AxDravezaSlgPayOcxLib.AxDravezaSlgPayOcx DravezaSlgPayOcx1;
        private AxDravezaNacfOcxLib.AxDravezaNacfOcx DravezaNacfOcx1;
        private AxDravezaSCROcxLib.AxDravezaSCROcx DravezaSCROcx1;
        private AxDravezaSCROcxLib.AxDravezaSCROcx DravezaSCROcx2;

        /// <summary>
        /// OnReady raises Start and CallEvent_End raises End, so the job's beginning and end are
        /// separate from the form's own events.
        /// </summary>
        private event WorkUnitHandler Start;
        private event WorkUnitHandler End;

        /// <summary>
        /// The text last put into labelWaitMsg.
        /// </summary>
        private string MsgString;
        /// <summary>
        /// Flips on each tick to blink the countdown label.
        /// </summary>
        private bool ToggleDisp;
        /// <summary>
        /// Name of the reader call now pending; the end and error handlers route its result by it.
        /// </summary>
        private string strGubun;
        private int gDelayTime;
        private int gDelayCnt;
        /// <summary>
        /// How the latest read or device call ended; E_ECC_MSG_NONE while pending. SCRRejectICMSG
        /// treats values below NONE as reader faults.
        /// </summary>
        private EventChkCode_Msg gEventChk;
        private string gCardBin;
        /// <summary>
        /// Self-test answer as text: "" while waiting, "0" when it passed.
        /// </summary>
        private string gSelfCheck;
        /// <summary>
        /// Message for a refusal reply; SCRRejectICMSG fills it from the reader code only when it
        /// is blank.
        /// </summary>
        private string gICRetMsg;
        private int gLrcReq;
        private string AIDLen;
        private string AIDData;
        private string POSEntry;
        private ProgressCode_Msg m_eCurProgress = ProgressCode_Msg.E_PC_MSG_NONE;
        private bool bExitFlag = false;
        private bool m_bIsWorkFinished = false;
        private int m_inSCRErrorChk = 0;
        /// <summary>
        /// 1 when a signature was taken; only then is the sign file read into the approval.
        /// </summary>
        private int m_SignChk = 0;
        private receiptInfo tmpReceiptInfo = new receiptInfo();

        /// <summary>
        /// Receipt route passed to DigitalReceipt as nSelect; the number goes straight to
        /// inReceiptType and the name only into the log.
        /// </summary>
        private enum SELECT_RECEIPT
        {
            BLE = 0,
            BARCODE = 1,
        }

        /// <summary>
        /// 화면 표시 후 작업 시작
        /// </summary>
        private void OnReady()
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("OnReady() [{0}]", ComMod.Instance.gReaderComm), "STAT");

            label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RD_START_WORK;
            // Clears any PIN block from an earlier trade before a read can set a new one.
            ComMod.Instance.gPinBlock = "";

            // The countdown starts from IcDelaySec; MSR_Conn and PointMSR_Conn later restart it
            // from the swipe delay.
            gDelayTime = Util.Val(ref ComMod.Instance.gIcDelayTime);
            gDelayCnt = 0;
            labelTime.Text = gDelayTime.ToString();

            // Start is raised only when it has a subscriber.
            if (Start != null)
                Start();
        }

        /// <summary>
        /// Starts the work of the request kind. CK, SD and KD run here to their end; the card jobs
        /// start a read, whose end event carries the trade on.
        /// </summary>
        private void OnStart()
        {
            switch (ComMod.Instance.gReaderComm)
            {
                case "CK":  // 상호인증 및 무결성 체크 (시작 시, RI)
                    // Device jobs hide the countdown and ESC: tmDisp ignores ticks while labelTime
                    // is hidden, so these jobs cannot time out or be cancelled from the window.
                    labelTime.Visible = labelStr.Visible = buttonESC.Visible = false;
                    m_eCurProgress = ProgressCode_Msg.E_PC_MSG_ET;
                    if (SelfIntegrity())
                    {
                        // 자가진단: a failed self test counts as a reader fault
                        strGubun = "SCR_SelfIntegrity";
                        DravezaSCROcx1.SCR_SelfIntegrity();
                        WaitOcxEvent(() => !gSelfCheck.Equals(""));
                        // If the 30-second wait ends with gSelfCheck still "", that also differs
                        // from "0" and marks the reader faulty.
                        if (!gSelfCheck.Equals("0"))
                            ComMod.Instance.gReaderSts = -1;
                    }
                    // With BLE on, the dongle login follows and OnSlgPayEnd shows the result and ends.
                    if (ComMod.Instance.gBLEChk.Equals("1"))
                    {
                        SlgPay_Request("D1");
                        return;
                    }
                    ShowSelfIntegrityResult();
                    // Without BLE the result is written and End raised at once, on the UI thread.
                    CallEvent_End();
                    break;
                case "SD":  // BLE 로그인
                    labelTime.Visible = labelStr.Visible = buttonESC.Visible = false;
                    m_eCurProgress = ProgressCode_Msg.E_PC_MSG_ET;
                    // No reader call here; the BLE control's answer ends this job.
                    SlgPay_Request("D1");
                    break;
                case "KD":  // 암호화 키 갱신 확인
                    labelTime.Visible = labelStr.Visible = buttonESC.Visible = false;
                    // The key check runs to completion before End is raised.
                    KeyUpDateCheck();
                    CallEvent_End();
                    break;
                default:
                    // Card jobs set up both reader controls: DravezaSCROcx1 on the reader port,
                    // DravezaSCROcx2 on the sign-pad port.
                    DravezaSCROcx1.inPadPortNo = (short)Util.Val(ref ComMod.Instance.gReaderPort);
                    DravezaSCROcx1.inBaudRate = Util.Val(ref ComMod.Instance.gReaderSpeed);
                    DravezaSCROcx2.inPadPortNo = (short)Util.Val(ref ComMod.Instance.gSignPadPort);
                    DravezaSCROcx2.inBaudRate = Util.Val(ref ComMod.Instance.gSignPadSpeed);

                    labelTime.Visible = labelStr.Visible = true;
                    // The countdown runs for every card job, including the ones below that skip
                    // the read.
                    tmDisp.Enabled = true;

                    switch (ComMod.Instance.gReaderComm)
                    {
                        case "BN": IC_Conn(); break;
                        case "PC": PointIC_Conn(); break;
                        // Gift cards take a single read call with no IC-then-swipe sequence.
                        case "GF":
                            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
                            strGubun = "SCR_GiftCardData";
                            SetWaitMsg("", " 카드를 읽혀 주십시오....");
                            DravezaSCROcx1.SCR_GiftCardData();
                            break;
                        default:
                            string sBarcode = Util.BytAry2Str(ComMod.Instance.TradeReq.Data22_BarcodeNumber).Trim(' ', '\0');

                            // A cancel by VAN key, a token trade and a barcode trade need no card read.
                            if (Util.IsEquals(ref ComMod.Instance.TradeReq.Data18_VanKeyYN, "Y") &&
                                Util.LenH(Util.BytAry2Str(ComMod.Instance.TradeReq.Data19_VanKey).Trim()) == 16 &&
                                (ComMod.Instance.gReaderComm.Equals("D2") || ComMod.Instance.gReaderComm.Equals("CD") || ComMod.Instance.gReaderComm.Equals("cd")))
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_VANKEY;
                            }
                            else if (IsTokenRequest())
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_TOKEN;
                            }
                            else if (!sBarcode.Equals(string.Empty))
                            {
                                // Commands SQ, S3, S4, KQ, K3, K4, GQ, G3 and G4 take the
                                // membership path, found by a substring match on the list; any
                                // other command with a barcode is a barcode payment.
                                gEventChk = ("SQ S3 S4 KQ K3 K4 GQ G3 G4".Contains(ComMod.Instance.gReaderComm)) ?
                                    EventChkCode_Msg.E_ECC_MSG_SUCCESS_MEMBERSHIP : EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE;
                            }

                            // A no-read case skips the reader and goes straight to applying the
                            // connection result.
                            if (!gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_NONE))
                            {
                                m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
                                ApplyResultConn();
                            }
                            else if (Util.IsEquals(ref ComMod.Instance.TradeReq.Data17_ReaderType, "T"))   // 카터미널
                            {
                                TTM_Conn(0);
                            }
                            else
                            {
                                // Reader type K asks for a keyed card number; any other type waits
                                // for an IC insert.
                                if (Util.IsEquals(ref ComMod.Instance.TradeReq.Data17_ReaderType, "K"))
                                    KeyIn_Conn();
                                else
                                    IC_Conn();

                                // BLE 결제 동시 대기: whichever answers first is kept
                                if (ComMod.Instance.gBLEChk.Equals("1"))
                                    SlgPay_Request("C1");
                            }
                            break;
                    }
                    break;
            }
        }

        private void OnEnd()
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("OnEnd() [{0}]", Util.BytAry2Str(ComMod.Instance.TradeRes.Data02_RespCode_04)), "STAT");

            m_bIsWorkFinished = true;
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RD_END_WORK;
            tmDisp.Enabled = false;
            Close();
        }

        /// <summary>
        /// Raises End once; OnClosed detaches OnEnd, so a later call does nothing.
        /// </summary>
        private void CallEvent_End()
        {
            if (End != null)
                End();
        }

        #region [리딩 요청]
        private void SetWaitMsg(string sConvertMsg, string sMsg)
        {
            // The message set in the options replaces the default one when CardMsgConvert is "1".
            MsgString = (ComMod.Instance.gChkCardMsg.Equals("1") && !sConvertMsg.Trim().Equals(string.Empty)) ? sConvertMsg : sMsg;
            labelWaitMsg.Text = MsgString;
            // Refresh paints at once instead of waiting for the next pass of the message loop.
            labelWaitMsg.Refresh();
        }

        private void IC_Conn()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
            strGubun = "SCR_SafeCardICData";
            VanMod.call_agent_log_print_rtn(strGubun, "STAT");
            SetWaitMsg(ComMod.Instance.gICMsg, " IC카드를 삽입해 주십시오....");

            DravezaSCROcx1.SCR_SafeCardICData();
            // With gSignPadCardRead "1" the sign pad is also asked for an IC read, so the card can
            // be read on either device.
            if (gSignPadCardRead.Equals("1"))
                DravezaSCROcx2.SCR_SafeCardICData();
        }

        /// <summary>
        /// The swipe after a fallback waits gMsrDelayTime seconds, counted afresh.
        /// </summary>
        private void MSR_Conn()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_FALLBACK;
            strGubun = "SCR_SafeCardFallbackData";
            VanMod.call_agent_log_print_rtn(strGubun, "STAT");
            SetWaitMsg(ComMod.Instance.gFallbackMsg, " 카드를 긁어 주십시오....");
            // The count restarts at 0, so the swipe gets its full delay no matter how long the IC
            // wait took.
            gDelayTime = Util.Val(ref ComMod.Instance.gMsrDelayTime);
            gDelayCnt = 0;

            DravezaSCROcx1.SCR_SafeCardFallbackData();
        }

        private void PointIC_Conn()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
            strGubun = "SCR_PointICData";
            VanMod.call_agent_log_print_rtn(strGubun, "STAT");
            SetWaitMsg(ComMod.Instance.gICMsg, " IC카드를 삽입해 주십시오....");

            DravezaSCROcx1.SCR_PointICData();
        }

        private void PointMSR_Conn()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_FALLBACK;
            strGubun = "SCR_PointFallbackData";
            VanMod.call_agent_log_print_rtn(strGubun, "STAT");
            SetWaitMsg(ComMod.Instance.gFallbackMsg, " 카드를 긁어 주십시오....");
            // As in MSR_Conn, the swipe gets a fresh countdown from gMsrDelayTime.
            gDelayTime = Util.Val(ref ComMod.Instance.gMsrDelayTime);
            gDelayCnt = 0;

            DravezaSCROcx1.SCR_PointFallbackData();
        }

        private void KeyIn_Conn()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
            strGubun = "SCR_SafeCardKeyInData";
            VanMod.call_agent_log_print_rtn(strGubun, "STAT");
            SetWaitMsg("", " 카드번호를 입력해 주십시오....");

            DravezaSCROcx1.SCR_SafeCardKeyInData();
        }

        /// <summary>
        /// 카터미널: step 0 asks the terminal's status, step 1 polls until the card is inserted.
        /// </summary>
        private void TTM_Conn(int nStep)
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_CONN;
            SetWaitMsg("", " 카드를 투입해 주십시오....");
            // Step 0 asks the terminal's status once; any other step polls for the inserted card.
            if (nStep.Equals(0))
            {
                strGubun = "TTM_StatusCheck";
                VanMod.call_agent_log_print_rtn(strGubun, "STAT");
                DravezaSCROcx1.TTM_StatusCheck();
            }
            else
            {
                // Half-second pause before each insert poll.
                Util.Sleep(500, true);
                strGubun = "TTM_InsertCheck";
                VanMod.call_agent_log_print_rtn(strGubun, "STAT");
                DravezaSCROcx1.TTM_InsertCheck();
            }
        }

        private void SlgPay_Request(string sCMDCode)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("SlgPay_Request [{0}]", sCMDCode), "STAT");
            DravezaSlgPayOcx1.DravezaSlgPay_Init();
            DravezaSlgPayOcx1.inPortNo = (short)Util.Val(ref ComMod.Instance.gBLEPort);
            DravezaSlgPayOcx1.inBaudRate = Util.Val(ref ComMod.Instance.gBLESpeed);
            // The dongle type "P" is set only when gBLEDongleTypeYn is "Y"; otherwise the control
            // keeps what Init left.
            if (ComMod.Instance.gBLEDongleTypeYn.Equals("Y"))
                DravezaSlgPayOcx1.inDongleType = "P";
            DravezaSlgPayOcx1.inCMDCode = sCMDCode;
            DravezaSlgPayOcx1.DravezaSlgPay_Request();
        }

        /// <summary>
        /// Pumps messages until isDone holds (at most 30 seconds), for the device calls whose end
        /// event only records its result.
        /// </summary>
        private void WaitOcxEvent(Func<bool> isDone)
        {
            // Checks isDone before each 100 ms sleep, so an answer already recorded returns at
            // once. After 300 steps, about 30 s, it returns silently, so callers must test the
            // state themselves; e.g. Key_UpDate_Check_Sync still sees NONE and returns -1.
            for (int i = 0; i < 300 && !isDone(); i++)
                Util.Sleep(100, true);
        }
        #endregion

        /// <summary>
        /// The countdown runs while the wait labels show, that is while a read is pending. At zero
        /// the read is cancelled as ESC does.
        /// </summary>
        private void tmDisp_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing once the window is gone or while a device job has hidden labelTime.
            if (IntPtr.Zero == chkVisible || !labelTime.Visible)
                return;

            ++gDelayCnt;
            ToggleDisp = !ToggleDisp;
            // The label alternates each second between yellow and the system control colour.
            labelTime.ForeColor = ToggleDisp ? Color.Yellow : SystemColors.Control;
            labelTime.Text = (gDelayTime - gDelayCnt).ToString();

            if (gDelayCnt >= gDelayTime)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                // The timer is stopped before the cancel so this path cannot fire twice.
                tmDisp.Enabled = false;
                buttonESC_Click(this, e);
            }
        }

        private bool GetState_SuccessCardRead(EventChkCode_Msg eEventChk)
        {
            // True for every kind of successful read, whether it is card data, a key, a token or a
            // barcode. Every other result, including a successful key information or key download
            // answer, gives false.
            switch (eEventChk)
            {
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_FALLBACK:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYIN:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_APPCARD:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_VANKEY:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_MEMBERSHIP:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_ZEROPAY:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_ZEROPAY_BARCODE:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_TOKEN:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_CARDBIN:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_SAMSUNGPAY_KEYIN:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A refused read or a cancel ends the trade. ESC and the timeout answer 88ED; a reader code
        /// answers "77" + the code; no code answers 77PT (reader fault), or 77FF for a read this
        /// request does not accept.
        /// </summary>
        private void SCRRejectICMSG()
        {
            // The reader's own code is kept only if it is exactly two characters long.
            string sCode = DravezaSCROcx1.outSCRData;

            if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_ERROR_EXIT_OR_TIMEOUT))
            {
                sCode = "88ED";
                gICRetMsg = "종료키 Or 타임아웃";
            }
            else
            {
                if (!sCode.Length.Equals(2))
                    sCode = (gEventChk < EventChkCode_Msg.E_ECC_MSG_NONE) ? "PT" : "FF";
                if (gICRetMsg.Trim().Equals(string.Empty))
                    gICRetMsg = ComMod.CardIC_RetData(sCode);
                sCode = Util.StringFormat("{0}{1}", "77", sCode);
            }
            VanMod.call_agent_log_print_rtn(Util.StringFormat("SCRRejectICMSG [{0}][{1}][{2}]", gEventChk.ToString(), sCode, gICRetMsg), "FAIL");

            // Written at offset 0 of the code and first message; other TradeRes fields keep their
            // values.
            Util.ByteMemCopy(sCode, ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
            Util.ByteMemCopy(gICRetMsg, ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);

            // The saved card data is overwritten with NULs of the same length and the reader
            // memory cleared, so the refused read's card data is not kept.
            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);
            DravezaSCROcx1.SCR_MemClear();

            // Every refusal raises End, so the window closes after it.
            CallEvent_End();
        }

        /// <summary>
        /// 승인 요청: the VAN control gets the request, the card data of the read and the PIN block
        /// and signature taken, then the reply is applied.
        /// </summary>
        private void Draveza_Approval()
        {
            //DCC 승인 : 고객이 외화 금액/환율을 확인한 뒤에만 승인 요청
            if (ComMod.Instance.gReaderComm.Equals("DC"))
            {
                // The customer decides in a modal frmDCC before anything is sent; any answer but 1
                // (0 for won, -1 for ESC or timeout) ends the trade as 88ED through
                // SCRRejectICMSG.
                frmDCC m_frmDCC = new frmDCC();
                m_frmDCC.ShowDialog();
                int nDCCChk = m_frmDCC.m_DCCChk;
                // m_DCCChk is read before Dispose.
                m_frmDCC.Dispose();
                if (!nDCCChk.Equals(1))
                {
                    gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_EXIT_OR_TIMEOUT;
                    SCRRejectICMSG();
                    return;
                }
            }

            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_APPROVAL;
            MsgString = " 승인 요청 중 입니다....";
            labelWaitMsg.Text = MsgString;
            labelWaitMsg.Refresh();

            // The read's card data is kept in ComMod so it can be cleared later, as SCRRejectICMSG
            // does.
            ComMod.Instance.strOutSCRData = DravezaSCROcx1.outSCRData;

            DravezaNacfOcx1.Init();
            DravezaNacfOcx1.inSpecType = "NACF3";
            DravezaNacfOcx1.inTranCode = ComMod.Instance.gReaderComm;
            // The terminal id and working key come from ComMod.commerInfo, not from TradeReq.
            DravezaNacfOcx1.inCatId = ComMod.commerInfo.TID;
            DravezaNacfOcx1.inServerIP = ComMod.Instance.SERVER_IP;
            DravezaNacfOcx1.inServerPort = (int)ComMod.Instance.SERVER_PORT;

            DravezaNacfOcx1.inInstallment = Util.BytAry2Str(ComMod.Instance.TradeReq.Data01_Monthly_02);
            DravezaNacfOcx1.inTranAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
            DravezaNacfOcx1.inVatAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data03_Vat_08);
            DravezaNacfOcx1.inSvcAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data04_Tip_08);
            //취소 시 원거래일자, 원승인번호
            DravezaNacfOcx1.inOrgAuthDate = Util.BytAry2Str(ComMod.Instance.TradeReq.Data05_OrgDate_06).Trim(' ', '\0');
            DravezaNacfOcx1.inOrgAuthNo = Util.BytAry2Str(ComMod.Instance.TradeReq.Data06_AapprovalNo_13).Trim(' ', '\0');
            DravezaNacfOcx1.inTranNo = Util.BytAry2Str(ComMod.Instance.TradeReq.Data13_TradeNum);
            DravezaNacfOcx1.inTradeReqDate = Util.BytAry2Str(ComMod.Instance.TradeReq.Data14_TradeReqDate);
            DravezaNacfOcx1.inTradeReqTime = Util.BytAry2Str(ComMod.Instance.TradeReq.Data15_TradeReqTime);
            DravezaNacfOcx1.inPointType = Util.BytAry2Str(ComMod.Instance.TradeReq.Data27_PointType_02);
            DravezaNacfOcx1.inPointAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data29_PointAmt_08);
            DravezaNacfOcx1.inCurrencyCode = Util.BytAry2Str(ComMod.Instance.TradeReq.DataDCC_CurrencyCode);
            DravezaNacfOcx1.inDCCAuthType = Util.BytAry2Str(ComMod.Instance.TradeReq.DataDCC_DCCAuthType);
            DravezaNacfOcx1.inLocalCode = Util.BytAry2Str(ComMod.Instance.TradeReq.DataDCC_LocalCode);

            DravezaNacfOcx1.inPinBlock = ComMod.Instance.gPinBlock;
            DravezaNacfOcx1.inWorkingKey = ComMod.commerInfo.WK;

            switch (gEventChk)
            {
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_FALLBACK:
                    DravezaNacfOcx1.inWCC = "F";
                    DravezaNacfOcx1.inSafeCardMSData = ComMod.Instance.strOutSCRData;
                    break;
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYIN:
                    DravezaNacfOcx1.inWCC = "K";
                    DravezaNacfOcx1.inSafeCardMSData = ComMod.Instance.strOutSCRData;
                    break;
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_VANKEY:
                    DravezaNacfOcx1.inWCC = "K";
                    DravezaNacfOcx1.inVanKey = Util.BytAry2Str(ComMod.Instance.TradeReq.Data19_VanKey).Trim();
                    break;
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_TOKEN:
                    DravezaNacfOcx1.inWCC = "K";
                    DravezaNacfOcx1.inToken = Util.BytAry2Str(ComMod.Instance.TradeReq.Data31_Token_32).Trim();
                    break;
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE:
                    DravezaNacfOcx1.inWCC = "b";
                    // The BLE payload comes from the SlgPay control's answer, not from TradeReq.
                    DravezaNacfOcx1.inBarcodeNo = DravezaSlgPayOcx1.outPayloadData;
                    break;
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE:
                case EventChkCode_Msg.E_ECC_MSG_SUCCESS_MEMBERSHIP:
                    DravezaNacfOcx1.inWCC = "B";
                    DravezaNacfOcx1.inBarcodeNo = Util.BytAry2Str(ComMod.Instance.TradeReq.Data22_BarcodeNumber).Trim(' ', '\0');
                    break;
                default:
                    DravezaNacfOcx1.inWCC = "I";
                    DravezaNacfOcx1.inSafeCardICData = ComMod.Instance.strOutSCRData;
                    break;
            }

            //서명 데이터
            string sSignFile = Util.BytAry2Str(ComMod.Instance.TradeReq.Data11_SignFileName_120).Trim();
            // The signature goes only when one was taken and the file named in the request exists.
            // It is sent as Base64 with the encoded length, e.g. a 300-byte file gives 400
            // characters.
            if (m_SignChk.Equals(1) && File.Exists(sSignFile))
            {
                DravezaNacfOcx1.inSignData = Convert.ToBase64String(File.ReadAllBytes(sSignFile));
                DravezaNacfOcx1.inSignLen = DravezaNacfOcx1.inSignData.Length;
            }

            // nRet is only logged; ApplyResultApproval reads the control's outputs.
            int nRet = DravezaNacfOcx1.DRAVEZA_Approval();
            VanMod.call_agent_log_print_rtn(Util.StringFormat("DRAVEZA_Approval return = {0} [{1}]", nRet.ToString(), DravezaNacfOcx1.outReplyCode), "STAT");

            ApplyResultApproval();
        }

        #region [키 갱신 확인]
        /// <summary>
        /// The key is up to date when the reader holds a key dated as the one saved at the last
        /// download. Otherwise the key is downloaded and its date saved. 0 up to date, 1 downloaded,
        /// -1 key information failed, -2 download failed.
        /// </summary>
        private int Key_UpDate_Check_Sync()
        {
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_ET;
            labelWaitMsg.Text = MsgString = " 암호화 키 정보 확인 중 입니다....";
            labelWaitMsg.Refresh();

            // Loads the saved key date before gDnDate is compared below.
            ComMod.Instance.ini_Load_Key_Date();
            DravezaSCROcx1.inPadPortNo = (short)Util.Val(ref ComMod.Instance.gReaderPort);
            DravezaSCROcx1.inBaudRate = Util.Val(ref ComMod.Instance.gReaderSpeed);

            // Reset before each call so WaitOcxEvent can tell the new answer from an old one.
            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
            strGubun = "SCR_GetKeyInformation";
            DravezaSCROcx1.SCR_GetKeyInformation();
            WaitOcxEvent(() => !gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_NONE));
            // -1 covers both a refusal and no answer within the wait.
            if (!gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYINFO))
                return -1;

            // Key information: terminal no (10), DIK no (16), key date yyMMdd at 26.
            string sKeyDate = Util.S_SubString(DravezaSCROcx1.outSCRData, 26, 6);
            VanMod.call_agent_log_print_rtn(Util.StringFormat("KeyDate reader[{0}] saved[{1}]", sKeyDate, ComMod.Instance.gDnDate), "STAT");
            // A reader date of "000000" never counts as current, so an empty key is downloaded
            // even when the saved date is also "000000".
            if (sKeyDate.Equals(ComMod.Instance.gDnDate) && !sKeyDate.Equals("000000"))
                return 0;

            labelWaitMsg.Text = MsgString = " 암호화 키 다운로드 중 입니다....";
            labelWaitMsg.Refresh();

            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
            strGubun = "SCR_KeyDownload";
            DravezaSCROcx1.SCR_KeyDownload();
            WaitOcxEvent(() => !gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_NONE));
            // -2 also covers a download that gave no answer within 30 s.
            if (!gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYDOWN))
                return -2;

            // The new date is read from the same offset of the download's reply and saved, so the
            // next check can return 0.
            ComMod.Instance.gDnDate = Util.S_SubString(DravezaSCROcx1.outSCRData, 26, 6);
            ComMod.Instance.ini_Save_Key_Date();
            return 1;
        }

        private void ShowKeyUpdateResult(int nRet)
        {
            // Any code other than 0, 1 or -2 shows the key-information failure; negative codes log
            // as FAIL, others as SUCC.
            switch (nRet)
            {
                case 0: MsgString = "암호화 키 정상"; break;
                case 1: MsgString = "암호화 키 갱신 완료"; break;
                case -2: MsgString = "암호화 키 다운로드 실패"; break;
                default: MsgString = "암호화 키 정보 조회 실패"; break;
            }
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0} [{1}]", MsgString, nRet.ToString()), nRet < 0 ? "FAIL" : "SUCC");

            labelWaitMsg.Text = MsgString;
            labelWaitMsg.Refresh();
            // A short pause keeps the result readable before the window moves on.
            Util.Sleep(400, true);
        }
        #endregion

        /// <summary>
        /// Shows the integrity check's result (gReaderSts) and writes it into TradeRes for RI.
        /// </summary>
        private void ShowSelfIntegrityResult()
        {
            // Only 0 counts as success; the -1 set by a failed self test, or any other non-zero
            // value, fails.
            bool bResult = ComMod.Instance.gReaderSts.Equals(0);

            MsgString = bResult ? "상호인증 및 무결성 체크 성공." : "상호인증 및 무결성 체크 실패";
            VanMod.call_agent_log_print_rtn(MsgString, bResult ? "SUCC" : "FAIL");

            labelWaitMsg.Text = MsgString;
            labelWaitMsg.Refresh();

            // 0000 on success, 77FA on failure, both written at offset 0.
            Util.ByteMemCopy(bResult ? "0000" : "77FA", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
            Util.ByteMemCopy(MsgString, ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
        }

        /// <summary>
        /// Gives the issuer the common code of its card company, found by the issuer name; an
        /// unknown name keeps the VAN's code.
        /// </summary>
        private string IssuerCodeConvert(string sIssuerCode, string sIssuerName)
        {
            string[,] aIssuer = {
                { "비씨", "01" }, { "BC", "01" }, { "국민", "02" }, { "KB", "02" }, { "하나", "03" }, { "외환", "03" },
                { "삼성", "04" }, { "신한", "06" }, { "현대", "07" }, { "롯데", "08" }, { "씨티", "11" },
                { "농협", "12" }, { "NH", "12" }, { "수협", "13" }, { "우리", "15" }, { "광주", "21" },
                { "전북", "22" }, { "제주", "23" }, { "해외", "99" },
            };

            // The first row whose name text appears anywhere in sIssuerName wins, so table order
            // matters; several rows can map to the same code. A name matching no row keeps the
            // VAN's code.
            for (int i = 0; i < aIssuer.GetLength(0); i++)
            {
                if (sIssuerName.Contains(aIssuer[i, 0]))
                    return aIssuer[i, 1];
            }
            return sIssuerCode;
        }

        /// <summary>
        /// Point trades add the points earned, usable and in total to message 2; other trades add nothing.
        /// </summary>
        private string Point_AddStr(string sCommand, string sAddedPoint, string sUsablePoint, string sTotalPoint)
        {
            switch (sCommand)
            {
                case "MQ": case "MS": case "MR": case "M3": case "M4":
                case "MC": case "MD": case "ME":
                    // Values are trimmed before formatting, e.g. "  100", " 500" and "1200" give
                    // 발생:100 가용:500 누적:1200.
                    return Util.StringFormat("발생:{0} 가용:{1} 누적:{2}", sAddedPoint.Trim(), sUsablePoint.Trim(), sTotalPoint.Trim());
                default:
                    return "";
            }
        }

        /// <summary>
        /// Overwrites the PIN block kept for the approval library with the given character.
        /// </summary>
        private void Kislib_Cls(string sFill)
        {
            // Keeps the length, so a 16-character block becomes 16 fill characters; only the first
            // character of sFill is used, and an empty sFill throws.
            ComMod.Instance.gPinBlock = Util.Fill_CharToString(sFill[0], ComMod.Instance.gPinBlock.Length);
        }

        /// <summary>
        /// Sends the receipt by BLE or to the barcode's owner and waits for OnDravezaTITEnd, so
        /// that the reply carries Data27_ReceiptYN_01.
        /// </summary>
        private void DigitalReceipt(receiptInfo rInfo, int nSelect)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("DigitalReceipt [{0}]", ((SELECT_RECEIPT)nSelect).ToString()), "STAT");

            // 0x00 marks no answer yet; OnDravezaTITEnd sets Y or N and WaitOcxEvent polls for
            // that change.
            ComMod.Instance.TradeRes.Data27_ReceiptYN_01 = 0x00;
            DravezaTITOcx1.inPortNo = (short)Util.Val(ref ComMod.Instance.gBLEPort);
            DravezaTITOcx1.inBaudRate = Util.Val(ref ComMod.Instance.gBLESpeed);
            DravezaTITOcx1.inReceiptType = nSelect;
            // The fields are joined with ComMod.FS in a fixed order: total, VAT, service, issuer
            // name, barcode, approval number, approval date, trade type, installment.
            DravezaTITOcx1.inReceiptData = string.Join(((char)ComMod.FS).ToString(), new string[] {
                rInfo.TotAmt, rInfo.VatAmt, rInfo.SvcAmt, rInfo.IssuerName.Trim(' ', '\0'), rInfo.BarCodeNumber,
                rInfo.ApprovalNumber.Trim(' ', '\0'), rInfo.ApprovalDate, rInfo.TradeType, rInfo.Installment });

            // It waits only when the send returned 0. A failed send, or 30 s without the event,
            // leaves 0x00, which becomes N below.
            if (DravezaTITOcx1.DravezaTIT_Send().Equals(0))
                WaitOcxEvent(() => !ComMod.Instance.TradeRes.Data27_ReceiptYN_01.Equals((byte)0x00));

            if (ComMod.Instance.TradeRes.Data27_ReceiptYN_01.Equals((byte)0x00))
                ComMod.Instance.TradeRes.Data27_ReceiptYN_01 = Util.Str2Byt("N");
        }

        private void DravezaTITOcx1_OnDravezaTITEnd(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("DravezaTITOcx1_OnDravezaTITEnd [{0}]", DravezaTITOcx1.outReturnCode.ToString()), "STAT");
            // outReturnCode 0 gives Y; any other value gives N.
            ComMod.Instance.TradeRes.Data27_ReceiptYN_01 = Util.Str2Byt(DravezaTITOcx1.outReturnCode.Equals(0) ? "Y" : "N");
        }

        private void frmMSg_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 is swallowed: the window closes only through its end, ESC or the timeout.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit disposal also detaches the device events and the form's handlers
            // and disposes tmpReceiptInfo.
            if (disposing && (components != null))
            {
                components.Dispose();

                DisconnectOcxEvent();
                this.buttonESC.Click -= new System.EventHandler(this.buttonESC_Click);
                this.tmDisp.Tick -= new System.EventHandler(this.tmDisp_Tick);
                this.Shown -= new System.EventHandler(this.frmMSg_Shown);
                this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.frmMSg_KeyDown);

                tmpReceiptInfo.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
