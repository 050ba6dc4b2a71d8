/*
 * Handles the completion and error events of the card reader control for this payment message
 * form. When a read ends, DravezaSCROcx1_OnSCREnd first ignores the event if a BLE or barcode
 * result has already arrived. Otherwise it cancels any pending BLE payment and, when two readers
 * are in use, keeps only the one that answered. It then routes on the form fields m_eCurProgress
 * and strGubun, so both must describe the command just issued. It parses outSCRData into
 * gEventChk, gICRetMsg, gCardBin and the AID fields, restarts the read after fallback or LRC
 * codes, and passes final results to ApplyResultConn or ApplyResultApproval.
 * DravezaSCROcx1_OnSCRError maps reader failures to error codes by stage.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Management;
using System.Windows.Forms;

namespace GalvaRel
{
    public partial class frmMSg : Form
    {
        /// <summary>
        /// DravezaSCROcx 이벤트 종료 후 호출
        /// </summary>
        /// <param name="sender">AxDravezaSCROcxLib.AxDravezaSCROcx</param>
        /// <param name="e"></param>
        private void DravezaSCROcx1_OnSCREnd(object sender, EventArgs e)
        {
            // A BLE or barcode success already recorded wins over the reader. The method returns
            // before any cancel, event disconnect or parsing, so the stored result stays
            // untouched.
            if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE) || gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_BARCODE))
            {
                return;
            }
            // Outside the mutual authentication stage, a reader result ends any BLE payment that
            // is still pending. Unsubscribing first means OnSlgPayEnd events, including any raised
            // by the cancel below, no longer reach DravezaSlgPayOcx1_OnSlgPayEnd.
            if (!m_eCurProgress.Equals(ProgressCode_Msg.E_PC_MSG_ET))
            {
                DravezaSlgPayOcx1.OnSlgPayEnd -= DravezaSlgPayOcx1_OnSlgPayEnd;
                // The pay control is re-initialised and cancelled only when gBLEChk is "1". For
                // any other value, only the unsubscribe above takes effect.
                if (ComMod.Instance.gBLEChk.Equals("1"))
                {
                    DravezaSlgPayOcx1.DravezaSlgPay_Init();

                    // Port and speed are set again after DravezaSlgPay_Init and before
                    // DravezaSlgPay_Cancel, so the cancel goes to the configured BLE port.
                    DravezaSlgPayOcx1.inPortNo = (short)Util.Val(ComMod.Instance.gBLEPort);
                    DravezaSlgPayOcx1.inBaudRate = Util.Val(ComMod.Instance.gBLESpeed);
                    // The dongle type is set only for "Y". Any other value leaves inDongleType as
                    // it is after DravezaSlgPay_Init.
                    if (ComMod.Instance.gBLEDongleTypeYn.Equals("Y")) // Bluetooth 또는 Dongle전송 선택(P:DONGLE)
                        DravezaSlgPayOcx1.inDongleType = "P";

                    DravezaSlgPayOcx1.DravezaSlgPay_Cancel();
                }
            }

            // When gSignPadCardRead is "1", two readers are listening. The one that did not raise
            // this event is cancelled, and reader events are disconnected so that a late end event
            // from the other reader is not handled.
            if (gSignPadCardRead == "1")
            {
                // The cast throws InvalidCastException if sender is not an AxDravezaSCROcx. This
                // is only reached in two-reader mode.
                AxDravezaSCROcxLib.AxDravezaSCROcx iDravezaSCROcx = (AxDravezaSCROcxLib.AxDravezaSCROcx)sender;
                this.DisconnectSCROcxEvent();

                // If the second reader finished, DravezaSCROcx1 is pointed at it. Every read of
                // DravezaSCROcx1.outSCRData below must then see the data from the reader that actually
                // finished.
                if (iDravezaSCROcx.Equals(this.DravezaSCROcx2))
                {
                    this.DravezaSCROcx1.SCR_Cancel();
                    // After this assignment, the field no longer refers to the first reader. Any
                    // later call made through DravezaSCROcx1, including the IC_Conn, PointIC_Conn
                    // or KeyIn_Conn restarts below, goes to the second reader.
                    this.DravezaSCROcx1 = this.DravezaSCROcx2;
                }
                else
                {
                    this.DravezaSCROcx2.SCR_Cancel();
                }
            }

            // Results are interpreted by stage first and then by the command name in strGubun. A
            // command name that does not match its stage falls into that stage's default and is
            // not parsed.
            switch (m_eCurProgress)
            {
                case ProgressCode_Msg.E_PC_MSG_ET:// 상호인증 및 무결성 체크
                    switch (strGubun)
                    {
                        case "SCR_SelfIntegrity":
                            // Only the exact text "0" counts as a passed self check. Any other
                            // text, including an empty string, stores "X".
                            if (DravezaSCROcx1.outSCRData.Equals("0"))
                            {	// 자가진단 정상
                                gSelfCheck = "0";
                            }
                            else
                            {	// 자가진단 실패
                                gSelfCheck = "X";
                            }
                            break;
                        case "SCR_GetKeyInformation":
                            // In this stage the outcome is only stored in gEventChk or gSelfCheck.
                            // No result method is called after the switch, because the outer break
                            // leaves the method.
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYINFO;
                            break;
                        case "SCR_KeyDownload":
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYDOWN;
                            break;
                        default:
                            break;
                    }
                    break;

                case ProgressCode_Msg.E_PC_MSG_RQ_CONN:// 거래요청 (Message 화면)
                    switch (strGubun)
                    {
                        case "SCR_SafeCardICData":
                            // The response length picks the case. More than 2 characters is card
                            // data, exactly 2 characters is a reader status code, and 0 or 1
                            // characters is stored raw as an error.
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC;							// IC리딩 성공
                                // The BIN is the 6 characters starting at index 169, that is
                                // characters 169 to 174 of the card data.
                                gCardBin = Util.S_SubString(DravezaSCROcx1.outSCRData, 169, 6);			// Bin 3Byte 성공

                                // AID and POS entry fields are read only from responses longer
                                // than 200 characters. AIDLen is a two-character length at index
                                // 365, and its numeric value sets how many characters of AID are
                                // taken from index 367. For example, "07" takes characters 367 to
                                // 373.
                                if (DravezaSCROcx1.outSCRData.Length > 200)
                                {
                                    AIDLen = Util.S_SubString(DravezaSCROcx1.outSCRData, 365, 2);		// AID길이
                                    AIDData = Util.S_SubString(DravezaSCROcx1.outSCRData, 367, Util.Val(AIDLen));		// AID
                                    POSEntry = Util.S_SubString(DravezaSCROcx1.outSCRData, 412, 4);		// POSEntry
                                }
                                else
                                {
                                    // For short card data the AID fields are reset to "0" and
                                    // empty strings, so values from an earlier read do not carry
                                    // over.
                                    AIDLen = "0";
                                    AIDData = "";
                                    POSEntry = "";
                                }
                            }
                            else if (DravezaSCROcx1.outSCRData.Length == 2)
                            {
                                // The response is exactly 2 characters here, so finding "CF" means
                                // the code is "CF".
                                if (-1 != DravezaSCROcx1.outSCRData.IndexOf("CF"))
                                {
                                    // With gChkFallback "0", the fallback code is turned into an
                                    // "FF" error that asks for a fallback retry. Any other value
                                    // hands the fallback back to the application as
                                    // PROGRES_FALLBACK and leaves gICRetMsg unchanged.
                                    if (ComMod.Instance.gChkFallback.Equals("0"))
                                    {
                                        DravezaSCROcx1.outSCRData = "FF";
                                        gICRetMsg = ComMod.CardIC_RetData("FF");
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CARD_FALLBACK;			// FB재요청
                                    }
                                    else
                                    {
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK;					// FB요청 App으로 리턴
                                    }
                                }
                                else if (Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2).Equals("FB"))
                                {
                                    // On "FB" the reader must be initialised again before reading.
                                    // i counts the attempts, and loop holds the last SCR_Init
                                    // return code.
                                    int i = 0, loop = 0;
                                    labelTime.Visible = false;
                                    labelStr.Visible = false;
                                    labelWaitMsg.Text = ComMod.CardIC_RetData("FB");
                                    labelWaitMsg.Refresh();

                                    Util.Sleep(200, true);

                                    // The loop stops on the first SCR_Init that returns 0, leaving
                                    // i at 0, 1 or 2. If all three attempts fail, i ends at 3. For
                                    // example, a success on the second try leaves i = 1, so the
                                    // check 3 > i below passes.
                                    for (i = 0; i < 3; i++)		// SCR Init 3회 시도
                                    {
                                        // The counter shown starts from i, so the screen reads
                                        // [0/3], [1/3] and [2/3] rather than starting at 1.
                                        labelWaitMsg.Text = Util.StringFormat("{0}{1}{2}{3}{4}", "상호인증 및 무결성 체크 중", Environment.NewLine, "[", i.ToString(), "/3]");
                                        labelWaitMsg.Refresh();
                                        VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "FBError Init요청 [", i.ToString(), "/3]"), "FAIL");
                                        loop = DravezaSCROcx1.SCR_Init();
                                        if (loop.Equals((int)(0)))    break;
                                    }

                                    if (3 > i)
                                    {
                                        Util.Sleep(200, true);

                                        // After a successful SCR_Init, outSCRData holds the init
                                        // response instead of card data. The terminal number is
                                        // characters 0–9, the key number is 10–25 and the
                                        // certificate number is 26–41.
                                        ComMod.Instance.Reader_Info.rTerminalNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 10));		// 리더기 단말기번호
                                        ComMod.Instance.Reader_Info.rDIKno = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 10, 16));		// 리더기 inskey No
                                        ComMod.Instance.Reader_Info.rCertNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 26, 16));		// 리더기 인증서 번호
                                        // The reader ID is the certificate number text with every
                                        // "#" removed.
                                        ComMod.Instance.gReaderID = System.Text.RegularExpressions.Regex.Replace(Util.BytAry2Str(ComMod.Instance.Reader_Info.rCertNo), "#", "");

                                        // The saved record is the reader ID padded with spaces to
                                        // 16 characters, then AGT_NAME padded to 16, then "0". For
                                        // example, a 10-character reader ID gets 6 spaces.
                                        ComMod.Instance.Cert_Save(Util.StringFormat("{0}{1}{2}{3}{4}",
                                            ComMod.Instance.gReaderID, Util.Space(16 - ComMod.Instance.gReaderID.Length),
                                            ComMod.Instance.AGT_NAME, Util.Space(16 - ComMod.Instance.AGT_NAME.Length),
                                            "0".Trim()));

                                        // State is reset and the labels are restored before the
                                        // card read restarts. The return skips ApplyResultConn, so
                                        // this round reports nothing and the next end event
                                        // carries the result.
                                        gDelayCnt = 0;
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
                                        labelTime.Visible = true;
                                        labelStr.Visible = true;

                                        this.IC_Conn();
                                        return;
                                    }
                                    else        // IC 카드 리딩 불가
                                    {
                                        // All three init attempts failed. The "FB" message and the
                                        // unauthorized code fall through to ApplyResultConn.
                                        gICRetMsg = ComMod.CardIC_RetData("FB");
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_SCR_UNAUTHORIZED;
                                    }
                                }
                                else if (Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2).Equals("LR"))
                                {
                                    labelTime.Visible = false;
                                    labelStr.Visible = false;

                                    // gLrcReq is a form field that persists across events and is
                                    // not reset here. Values 0, 1 and 2 allow a retry and are
                                    // incremented to 1, 2 and 3. A fourth "LR" finds 3 and gives
                                    // up.
                                    bool bLrcRetry = 3 > gLrcReq;
                                    if (bLrcRetry)		// Add 2012.02.02 IC카드리딩 LRC오류 재시도
                                    {
                                        gLrcReq++;
                                        labelWaitMsg.Text = Util.StringFormat("{0}" + Environment.NewLine + " 카드리딩 재요청 시도[{1}/3]", "리더기 LRC체크오류", gLrcReq.ToString());
                                        labelWaitMsg.Refresh();

                                        Util.Sleep(200, true);

                                        gDelayCnt = 0;
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
                                        labelTime.Visible = true;
                                        labelStr.Visible = true;
                                        // The retry is started before the log line is written. The
                                        // label is refreshed and the thread sleeps below, and a
                                        // restarted read returns without applying a result.
                                        this.IC_Conn();
                                        VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "LRCError 카드리딩 재요청 [", gLrcReq.ToString(), "/3]"), "FAIL");
                                    }
                                    else			// 3회이상 LRC체크 오류시 App으로 리턴
                                    {
                                        gICRetMsg = ComMod.CardIC_RetData("LR");
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_SCR_LRC;
                                    }
                                    // The refresh and the 200 ms sleep run in both branches, so
                                    // the give-up message is also shown before the result is
                                    // applied.
                                    labelWaitMsg.Refresh();

                                    Util.Sleep(200, true);
                                    // A retry returns without ApplyResultConn. The give-up path
                                    // falls through to the break and applies the LRC error.
                                    if (bLrcRetry) return;
                                }
                                else	// IC리딩 실패시 Error발생
                                {
                                    // Any other two-character code is turned into a message by
                                    // CardIC_RetData and reported as a general error.
                                    gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                    gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                                }
                            }
                            else
                            {
                                // A response of 0 or 1 characters is reported as is, without a
                                // CardIC_RetData lookup.
                                gICRetMsg = DravezaSCROcx1.outSCRData;
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            break;
                        case "SCR_PointICData":
                            // The point card read uses the same layout as the IC read, but takes
                            // 19 characters from index 169 into gCardBin. No AID fields are read.
                            if (2 < DravezaSCROcx1.outSCRData.Length)   // POINT적립을 위한 IC카드리딩(19Byte)
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC;							// IC 카드 리딩 성공
                                gCardBin = Util.S_SubString(DravezaSCROcx1.outSCRData, 169, 19);		// Bin 3Byte 성공
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                // The status codes are handled the same way as in
                                // SCR_SafeCardICData, except that restarts go through PointIC_Conn
                                // instead of IC_Conn.
                                switch (Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2))
                                {
                                    case "LR":  // LRCError
                                        labelTime.Visible = false;
                                        labelStr.Visible = false;

                                        bool bLrcRetry = 3 > gLrcReq;
                                        if (bLrcRetry)		// Add 2012.02.02 IC카드리딩 LRC오류 재시도
                                        {
                                            gLrcReq++;
                                            labelWaitMsg.Text = Util.StringFormat("{0}" + Environment.NewLine + " 카드리딩 재요청 시도[{1}/3]", "리더기 LRC체크오류", gLrcReq.ToString());
                                            labelWaitMsg.Refresh();

                                            Util.Sleep(200, true);

                                            gDelayCnt = 0;
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
                                            labelTime.Visible = true;
                                            labelStr.Visible = true;
                                            // The retry shares the gLrcReq counter with the IC
                                            // read. LRC errors from both kinds of read therefore
                                            // count toward the same limit of three.
                                            this.PointIC_Conn();
                                            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "LRCError 카드리딩 재요청 [", gLrcReq.ToString(), "/3]"), "FAIL");
                                        }
                                        else			// 3회이상 LRC체크 오류시 App으로 리턴
                                        {
                                            gICRetMsg = ComMod.CardIC_RetData("LR");
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_SCR_LRC;
                                        }
                                        labelWaitMsg.Refresh();

                                        Util.Sleep(200, true);
                                        if (bLrcRetry) return;
                                        break;
                                    case "CF":  // Fallback IC카드리딩 유도
                                        if (ComMod.Instance.gChkFallback.Equals("0"))
                                        {
                                            DravezaSCROcx1.outSCRData = "FF";
                                            gICRetMsg = ComMod.CardIC_RetData("FF");
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CARD_FALLBACK;			// FB재요청
                                        }
                                        else
                                        {
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK;					// FB요청 App으로 리턴
                                        }
                                        break;
                                    // Same re-init sequence as the IC branch. On success the init
                                    // response fields are stored and PointIC_Conn restarts the
                                    // point read.
                                    case "FB":  // @@ Fallback 이전에 SCR_INIT은 호출되지 않았으므로 이후에 반드시 SCR_INIT후 LIB 호출진행 @@
                                        int i = 0, loop = 0;
                                        labelTime.Visible = false;
                                        labelStr.Visible = false;
                                        labelWaitMsg.Text = ComMod.CardIC_RetData("FB");
                                        labelWaitMsg.Refresh();

                                        Util.Sleep(200, true);

                                        for (i = 0; i < 3; i++)		// SCR Init 3회 시도
                                        {
                                            labelWaitMsg.Text = Util.StringFormat("{0}{1}{2}{3}{4}", "상호인증 및 무결성 체크 중", Environment.NewLine, "[", i.ToString(), "/3]");
                                            labelWaitMsg.Refresh();
                                            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "FBError Init요청 [", i.ToString(), "/3]"), "FAIL");
                                            loop = DravezaSCROcx1.SCR_Init();
                                            if (loop.Equals((int)(0)))    break;
                                        }

                                        if (3 > i)
                                        {
                                            Util.Sleep(200, true);

                                            ComMod.Instance.Reader_Info.rTerminalNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 10));		// 리더기 단말기번호
                                            ComMod.Instance.Reader_Info.rDIKno = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 10, 16));		// 리더기 inskey No
                                            ComMod.Instance.Reader_Info.rCertNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 26, 16));		// 리더기 인증서 번호
                                            ComMod.Instance.gReaderID = System.Text.RegularExpressions.Regex.Replace(Util.BytAry2Str(ComMod.Instance.Reader_Info.rCertNo), "#", "");

                                            ComMod.Instance.Cert_Save(Util.StringFormat("{0}{1}{2}{3}{4}",
                                                ComMod.Instance.gReaderID, Util.Space(16 - ComMod.Instance.gReaderID.Length),
                                                ComMod.Instance.AGT_NAME, Util.Space(16 - ComMod.Instance.AGT_NAME.Length),
                                                "0".Trim()));

                                            gDelayCnt = 0;
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
                                            labelTime.Visible = true;
                                            labelStr.Visible = true;

                                            this.PointIC_Conn();
                                            return;
                                        }
                                        else        // IC 카드 리딩 불가
                                        {
                                            gICRetMsg = ComMod.CardIC_RetData("FB");
                                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_SCR_UNAUTHORIZED;
                                        }
                                        break;

                                    default:    // IC리딩 실패시 Error발생
                                        gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                                        break;
                                }
                            }
                            else
                            {
                                gICRetMsg = DravezaSCROcx1.outSCRData;
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            break;
                        case "SCR_GiftCardData":
                            // A gift card read with data sets success without extracting any
                            // field. A code of 2 characters is mapped by CardIC_RetData. Anything
                            // shorter reports a reader connection error with a fixed retry
                            // message.
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC;
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            else
                            {
                                gICRetMsg = "   < 재시도 요망!>4 ";
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            }
                            break;
                        case "SCR_SafeCardKeyInData":
                            // For key-in data the BIN is taken from index 166, not 169, so the
                            // layout differs from the IC response.
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gCardBin = Util.S_SubString(DravezaSCROcx1.outSCRData, 166, 6);			// Bin 3Byte 성공
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_KEYIN;							// 접촉식(Key-In) 리딩 성공
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                // Only "FB" triggers a re-init and restart here. "CF" and "LR" are
                                // not special for key-in and go to the general error below.
                                if (Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2).Equals("FB"))
                                {
                                    int i = 0, loop = 0;
                                    labelTime.Visible = false;
                                    labelStr.Visible = false;
                                    labelWaitMsg.Text = ComMod.CardIC_RetData("FB");
                                    labelWaitMsg.Refresh();

                                    Util.Sleep(200, true);

                                    for (i = 0; i < 3; i++)		// SCR Init 3회 시도
                                    {
                                        labelWaitMsg.Text = Util.StringFormat("{0}{1}{2}{3}{4}", "상호인증 및 무결성 체크 중", Environment.NewLine, "[", i.ToString(), "/3]");
                                        labelWaitMsg.Refresh();
                                        VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "FBError Init요청 [", i.ToString(), "/3]"), "FAIL");
                                        loop = DravezaSCROcx1.SCR_Init();
                                        if (loop.Equals((int)(0)))    break;
                                    }

                                    if (3 > i)
                                    {
                                        Util.Sleep(200, true);

                                        ComMod.Instance.Reader_Info.rTerminalNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 10));		// 리더기 단말기번호
                                        ComMod.Instance.Reader_Info.rDIKno = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 10, 16));		// 리더기 inskey No
                                        ComMod.Instance.Reader_Info.rCertNo = Util.Str2BytAry(Util.S_SubString(DravezaSCROcx1.outSCRData, 26, 16));		// 리더기 인증서 번호
                                        ComMod.Instance.gReaderID = System.Text.RegularExpressions.Regex.Replace(Util.BytAry2Str(ComMod.Instance.Reader_Info.rCertNo), "#", "");

                                        ComMod.Instance.Cert_Save(Util.StringFormat("{0}{1}{2}{3}{4}",
                                            ComMod.Instance.gReaderID, Util.Space(16 - ComMod.Instance.gReaderID.Length),
                                            ComMod.Instance.AGT_NAME, Util.Space(16 - ComMod.Instance.AGT_NAME.Length),
                                            "0".Trim()));

                                        gDelayCnt = 0;
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;
                                        labelTime.Visible = true;
                                        labelStr.Visible = true;

                                        // After a successful re-init, the key-in read is restarted
                                        // through KeyIn_Conn instead of IC_Conn.
                                        this.KeyIn_Conn();
                                        return;
                                    }
                                    else        // IC 카드 리딩 불가
                                    {
                                        gICRetMsg = ComMod.CardIC_RetData("FB");
                                        gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_SCR_UNAUTHORIZED;
                                    }
                                }
                                else // Key-In리딩 실패시 Error 발생
                                {
                                    gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                    gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                                }
                            }
                            else
                            {
                                gICRetMsg = "   < 재시도 요망!>4 ";
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            }
                            break;
                        case "SCR_CashICData_0x85":
                            // This check only sets SUCCESS_APPCARD on data longer than 2
                            // characters. None of the data is parsed here.
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_APPCARD;						// IC APP Card 체크 성공
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            else
                            {
                                gICRetMsg = "   < 재시도 요망!>4 ";
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            }
                            break;
                        case "TTM_StatusCheck":
                            // For "0", strGubun is changed to "TTM_InsertCard" before the insert
                            // command is sent. This routes the next end event to that case.
                            // Swapping the two steps could let the answer arrive under the old
                            // command name.
                            if (DravezaSCROcx1.outSCRData.Equals("0"))
                            {
                                strGubun = "TTM_InsertCard";
                                VanMod.call_agent_log_print_rtn(strGubun, "STAT");

                                DravezaSCROcx1.TTM_InsertCard();    // 카터미널 카드삽입
                            }
                            else if (DravezaSCROcx1.outSCRData.Equals("1"))
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_RETRY_AFTER_CARD_REMOVE;
                            }
                            else if (DravezaSCROcx1.outSCRData.Equals("2"))
                            {
                                IC_Conn();
                            }
                            else
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }

                            // Only the two error codes break out to ApplyResultConn. Every other
                            // outcome returns and waits for the end event of the command just
                            // started. Those paths do not set gEventChk themselves, so this test
                            // sees the value stored before the event.
                            if (EventChkCode_Msg.E_ECC_MSG_ERROR_RETRY_AFTER_CARD_REMOVE == gEventChk
                                || EventChkCode_Msg.E_ECC_MSG_ERROR_ETC == gEventChk)
                            {
                                break;
                            }
                            else
                                return;
                        case "TTM_InsertCheck":
                            // Codes "0" and "1" both continue with TTM_Conn(1), and "2" switches
                            // to an IC read. Anything else is an error.
                            if (DravezaSCROcx1.outSCRData.Equals("0") || DravezaSCROcx1.outSCRData.Equals("1"))
                            {
                                TTM_Conn(1);
                            }
                            else if (DravezaSCROcx1.outSCRData.Equals("2"))
                            {
                                IC_Conn();
                            }
                            else
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }

                            if (EventChkCode_Msg.E_ECC_MSG_ERROR_ETC == gEventChk)
                            {
                                break;
                            }
                            else
                                return;
                        // Here "2" stores PROGRES_FALLBACK, which is not the error code tested
                        // below. This case therefore returns without calling ApplyResultConn.
                        case "TTM_InsertCard":  // 카터미널 카드삽입
                            if (DravezaSCROcx1.outSCRData.Equals("0"))
                            {
                                TTM_Conn(1);
                            }
                            else if (DravezaSCROcx1.outSCRData.Equals("2"))
                            {	// TTM 화이바가 IC칩연결SK에 먼저 연결되어 있다면 아래 Case 에러 발생됨.
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK;
                            }
                            else
                            {
                                gICRetMsg = DravezaSCROcx1.outSCRData;
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }

                            if (EventChkCode_Msg.E_ECC_MSG_ERROR_ETC == gEventChk)
                            {
                                break;
                            }
                            else
                                return;

                        // An unknown command name still reaches ApplyResultConn with whatever
                        // gEventChk already holds.
                        default:
                            break;
                    }
                    // Every request stage case that breaks rather than returns ends here. The
                    // stored result is handed on once, and then the method returns.
                    ApplyResultConn();
                    return;
                case ProgressCode_Msg.E_PC_MSG_RQ_FALLBACK:
                    switch (strGubun)
                    {
                        case "SCR_SafeCardFallbackData":
                            // The fallback read takes the BIN from index 166, like the key-in
                            // layout: 6 characters for cards and 19 for points.
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gCardBin = Util.S_SubString(DravezaSCROcx1.outSCRData, 166, 6);
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_FALLBACK;					// Response 데이터수신 성공
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            else
                            {
                                gICRetMsg = "   < 재시도 요망!>4 ";
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            }
                            break;
                        case "SCR_PointFallbackData":	// POINT적립을 위한 FallBack
                            if (DravezaSCROcx1.outSCRData.Length > 2)
                            {
                                gCardBin = Util.S_SubString(DravezaSCROcx1.outSCRData, 166, 19);
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_FALLBACK;					// Response 데이터수신 성공
                            }
                            else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                            {
                                gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                            }
                            else
                            {
                                gICRetMsg = "   < 재시도 요망!>4 ";
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            }
                            break;
                        default:
                            break;
                    }
                    // The resolved code is logged before it is applied. An unknown command logs
                    // and applies the unchanged gEventChk.
                    VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "gEventChk=[", gEventChk.ToString(), "]"), "STAT");
                    ApplyResultConn();
                    return;
                case ProgressCode_Msg.E_PC_MSG_RQ_APPROVAL:
                    // In the approval stage only SCR_SetEMVData is handled. Any other command
                    // returns without setting a result or calling ApplyResultApproval.
                    if (strGubun.Equals("SCR_SetEMVData"))	// 결재요청
                    {
                        if (DravezaSCROcx1.outSCRData.Length > 2)
                        {
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC;						// IC 카드 리딩 성공
                        }
                        else if (DravezaSCROcx1.outSCRData.Length.Equals(2))
                        {
                            gICRetMsg = ComMod.CardIC_RetData(Util.S_SubString(DravezaSCROcx1.outSCRData, 0, 2));
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_ETC;
                        }
                        else
                        {
                            gICRetMsg = "   < 재시도 요망!>4 ";
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                        }
                        ApplyResultApproval();
                    }
                    return;
                case ProgressCode_Msg.E_PC_MSG_RD_END_WORK:
                    // When the work is done, bExitFlag is set only for the end of a key-in
                    // command. Other commands in this stage change nothing.
                    if(m_bIsWorkFinished && strGubun.Equals("SCR_SafeCardKeyInData"))
                    {
                        bExitFlag = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// 단말기 연결 에러 시 호출
        /// </summary>
        private void DravezaSCROcx1_OnSCRError(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaSCROcx1_OnSCRError", "FAIL");
            // SignPad Reading 시도시 접속 종료 Error 발생시 이벤트 해제
            if (gSignPadCardRead.Equals("1"))
            {
                // In two-reader mode the first error is ignored, because the other reader may
                // still answer. With the count at 1 the method returns. From the second error on,
                // events are disconnected and the error is handled. The counter is not reset here.
                m_inSCRErrorChk++;
                if (m_inSCRErrorChk < 2)
                    return;
                this.DisconnectSCROcxEvent();
            }            

            switch (m_eCurProgress)
            {
                case ProgressCode_Msg.E_PC_MSG_ET:// 상호인증 및 무결성 체크
                    // Every command in this stage reports a reader connection error. The self
                    // check also records "X" so that it counts as failed.
                    gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                    switch (strGubun)
                    {
                        case "SCR_SelfIntegrity":
                            VanMod.call_agent_log_print_rtn("Failed", "STAT");
                            gSelfCheck = "X";
                            break;
                        case "SCR_GetKeyInformation":
                            VanMod.call_agent_log_print_rtn("Failed", "STAT");
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            break;
                        case "SCR_KeyDownload":
                            VanMod.call_agent_log_print_rtn("Failed", "STAT");
                            gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
                            break;
                        default:
                            break;
                    }
                    break;
                case ProgressCode_Msg.E_PC_MSG_RD_END_WORK:
                    if (m_bIsWorkFinished && strGubun.Equals("SCR_SafeCardKeyInData"))
                    {
                        bExitFlag = true;
                    }
                    break;
                default:
                    // Any stage not listed, including the request and approval stages, writes a
                    // fixed response code and message at offset 0 of the trade response buffers.
                    // CallEvent_End then ends the transaction.
                    Util.ByteMemCopy("77PT", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                    Util.ByteMemCopy("리더기 연결 실패", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                    CallEvent_End();
                    break;
            }

            // Unless gBLEChk is "1", the connection error code is forced after every stage, even
            // after CallEvent_End or a bExitFlag change above.
            if (!ComMod.Instance.gBLEChk.Equals("1"))
            {
                gEventChk = EventChkCode_Msg.E_ECC_MSG_ERROR_CHECK_SCR_CONN;
            }
        }
    }
}
