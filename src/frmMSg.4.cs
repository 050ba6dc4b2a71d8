/*
 * Handles completion events from the BLE payment control on this form, choosing its work by the
 * form's current progress step. In the card-info request step, a successful C1 read keeps the
 * first six payload characters as the card BIN, cancels the card reader and applies the connection
 * result. A failed C1 read shows a prompt for an IC or MS-only card, and a failed C2 open also
 * resets the BLE device first. In the integrity-check step, a successful D1 response has its first
 * 36 characters sent to the server through the NACF control. Each D1 outcome is stored in TradeRes
 * for the SD reader type or otherwise shown as the self-integrity result, and then the event is
 * ended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AxDravezaSlgPayOcxLib;
using AxDravezaSCROcxLib;
using AxDravezaNacfOcxLib;

namespace GalvaRel
{
    public partial class frmMSg : Form
    {
        private void DravezaSlgPayOcx1_OnSlgPayEnd(object sender, EventArgs e)
        {
            // Logs the command code in brackets, for example "[C1]", before any branching.
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "[", DravezaSlgPayOcx1.inCMDCode.ToString(), "]"), "STAT");

            // Only these two progress steps are handled; in any other step the event is logged and
            // otherwise ignored.
            switch (m_eCurProgress)
            {
                case ProgressCode_Msg.E_PC_MSG_RQ_CONN:  // BLE용 카드정보요청
                    {
                        if (DravezaSlgPayOcx1.inCMDCode.Equals("C1"))  // BLE리딩
                        {
                            if (DravezaSlgPayOcx1.outReturnCode.Equals(0))
                            {
                                gEventChk = EventChkCode_Msg.E_ECC_MSG_SUCCESS_BLE;
                                // Takes payload characters 0 to 5 as the BIN; ApplyResultConn runs
                                // after this, so it sees the new value.
                                gCardBin = Util.S_SubString(DravezaSlgPayOcx1.outPayloadData, 0, 6);

                                // The BLE path has already supplied the card data, so the other
                                // reader's pending operation is cancelled before the result is
                                // applied.
                                DravezaSCROcx1.SCR_Cancel();
                                ApplyResultConn();
                            }
                            else  // BLE리딩 진행
                            {
                                // The assignment sets MsgString and the label text to the same
                                // prompt.
                                labelWaitMsg.Text = MsgString = Util.StringFormat("{0}{1}{2}", 
                                    "IC 또는 MSOnly카드를", System.Environment.NewLine, "리딩해 주시기 바랍니다...");
                                // Refresh repaints the label at once instead of waiting for the
                                // next paint cycle.
                                labelWaitMsg.Refresh();
                            }
                        }
                        else if (DravezaSlgPayOcx1.outCMDCode.Equals("C2"))  // BLE오픈
                        {
                            // Only a failed C2 open is acted on; a successful C2 needs nothing
                            // here.
                            if (!DravezaSlgPayOcx1.outReturnCode.Equals(0))
                            {
                                // BLE RESET
                                DravezaSlgPayOcx1.DravezaSlgPay_Init();
                                // The port number and speed come from the shared settings; the
                                // port is narrowed to short for the control.
                                DravezaSlgPayOcx1.inPortNo = (short)Util.Val(ref ComMod.Instance.gBLEPort);
                                DravezaSlgPayOcx1.inBaudRate = Util.Val(ref ComMod.Instance.gBLESpeed);
                                // Reset runs last, after Init has cleared the control and the port
                                // settings are in place.
                                DravezaSlgPayOcx1.DravezaSlgPay_Reset();

                                labelWaitMsg.Text = MsgString = Util.StringFormat("{0}{1}{2}", 
                                    "IC 또는 MSOnly카드를", System.Environment.NewLine, "리딩해 주시기 바랍니다...");
                                labelWaitMsg.Refresh();
                            }
                        }
                        break;
                    }

                case ProgressCode_Msg.E_PC_MSG_ET:
                    {
                        // 동글무결성 체크의 경우

                        if (DravezaSlgPayOcx1.outCMDCode.Equals("D1"))
                        {
                            if (DravezaSlgPayOcx1.outReturnCode.Equals(0))
                            {
                                //데이터 길이 검증
                                if (DravezaSlgPayOcx1.outPayloadData.Length < 36)
                                {
                                    // A payload shorter than 36 characters cannot give a full key,
                                    // so it is treated as failure code 7701 and the server is
                                    // never contacted.
                                    VanMod.call_agent_log_print_rtn("BLE 로그인 실패 : BLE 포트오픈실패", "FAIL");
                                    if (ComMod.Instance.gReaderComm.Equals("SD")) // SSD 타입
                                    {
                                        // The response code and message go into TradeRes only for
                                        // the SD reader type.
                                        Util.ByteMemCopy("7701", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                        Util.ByteMemCopy("BLE 포트오픈실패", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                    }
                                    else
                                    {
                                        // As on the later common path, the result is shown only
                                        // for non-SD readers.
                                        ShowSelfIntegrityResult();
                                    }

                                    // Returning here skips the common result handling below, which
                                    // this branch has already done.
                                    CallEvent_End();
                                    return;
                                }

                                // 수신데이터 앞 36자리 추출
                                String tmpSDkey = Util.S_SubString(DravezaSlgPayOcx1.outPayloadData, 0, 36);

                                // 전송
                                DravezaNacfOcx1.Init();
                                DravezaNacfOcx1.inSpecType = "NACF3";       // OCX Type
                                DravezaNacfOcx1.inTranCode = "SD";          // SD
                                DravezaNacfOcx1.inCatId = ComMod.Instance.gTerminalNo;   // CatId
                                DravezaNacfOcx1.inWCC = "b";                // WCC
                                // The key sent is "SDBL" followed by the 36 extracted characters,
                                // 40 characters in total.
                                DravezaNacfOcx1.inVanKey = string.Format("SDBL{0}", tmpSDkey);   // 송신할 데이터 ( 동글 : SDBLTRAN_KEY )
                                DravezaNacfOcx1.inServerIP = ComMod.Instance.SERVER_IP;   // vtam ip
                                DravezaNacfOcx1.inServerPort = (int)ComMod.Instance.SERVER_PORT;   // vtam port
                                // outReplyCode is read straight after this call, so the result
                                // must be ready when DRAVEZA_Approval returns.
                                DravezaNacfOcx1.DRAVEZA_Approval();

                                // The log records only the 36-character key, without the SDBL
                                // prefix.
                                VanMod.call_agent_log_print_rtn(String.Format("서버전송 : {0}", tmpSDkey), "STAT");

                                // Only the reply "0000" counts as success; any other value, empty
                                // included, takes the failure branch with code 7703.
                                if (DravezaNacfOcx1.outReplyCode.Equals("0000")) // 정상
                                {
                                    VanMod.call_agent_log_print_rtn("BLE 로그인 성공", "SUCC");

                                    if (ComMod.Instance.gReaderComm.Equals("SD"))
                                    {
                                        Util.ByteMemCopy("0000", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                        Util.ByteMemCopy("BLE 로그인 성공", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                    }
                                }
                                else
                                {
                                    VanMod.call_agent_log_print_rtn("BLE 로그인 실패 : BLE 로그인 서버통신실패", "FAIL");

                                    if (ComMod.Instance.gReaderComm.Equals("SD"))
                                    {
                                        Util.ByteMemCopy("7703", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                        Util.ByteMemCopy("BLE 로그인 서버통신실패", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                    }

                                    // The server's own reply code is logged after the failure, so
                                    // the rejection reason can be traced.
                                    VanMod.call_agent_log_print_rtn(String.Format("서버거절코드 : {0}", DravezaNacfOcx1.outReplyCode), "FAIL");
                                }
                            }
                            else
                            {
                                // A non-zero dongle return code means no payload was used; this is
                                // logged and stored as code 7702.
                                VanMod.call_agent_log_print_rtn("BLE 로그인 실패 : BLE 동글통신실패", "FAIL");

                                if (ComMod.Instance.gReaderComm.Equals("SD"))
                                {
                                    Util.ByteMemCopy("7702", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                    Util.ByteMemCopy("BLE 동글통신실패", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                }
                            }

                            // The success, server-failure and dongle-failure paths all reach this
                            // point; only readers other than SD see the result on screen.
                            if (!ComMod.Instance.gReaderComm.Equals("SD")) // 프로그램 최초구동시에만 처리
                            {
                                ShowSelfIntegrityResult();
                            }

                            CallEvent_End();
                            return;
                        }
                        // Any other command code during the integrity step leaves the event open
                        // without ending it.
                        break;
                    }
            }
        }

    }
}
