/*
 * Finishes a card read on the message form by choosing a path from the reader code in
 * ComMod.Instance.gReaderComm and the event state in gEventChk. A fallback state goes to
 * RequestFallback, which clears gEventChk and reconnects through MSR_Conn or PointMSR_Conn. A
 * success state either fills TradeRes and ends the event at once, or, for the default reader
 * codes, goes through an optional PIN dialog, an optional signature dialog and then
 * Draveza_Approval. Any other state goes to SCRRejectICMSG. Both methods record their stage in
 * m_eCurProgress and use labelTime, labelStr and labelWaitMsg to show what is pending.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace GalvaRel
{
    public partial class frmMSg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Every case logs gEventChk first, so the log shows the state that chose the path. The
        /// cases differ in which states count as success and in what is copied into TradeRes.
        /// </summary>
        void ApplyResultConn()
        {
            // Set before branching; if fallback is chosen, RequestFallback replaces it with
            // E_PC_MSG_RQ_FALLBACK.
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_AR_CONN;

            switch (ComMod.Instance.gReaderComm)
            {
                case "BN":

                    VanMod.call_agent_log_print_rtn( string.Format("gEventChk=[{0}{1}", gEventChk.ToString(), "]"), "STAT" );
                    // For "BN" only IC success ends the event; every state other than fallback or
                    // IC success, including E_ECC_MSG_SUCCESS_FALLBACK, is rejected.
                    if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK))
                    {
                        RequestFallback();
                    }
                    else if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC))
                    {
                        // The time and text labels are hidden on success; RequestFallback makes
                        // them visible again when another read is pending.
                        labelTime.Visible = false;
                        labelStr.Visible = false;

                        // The card BIN and response code are written into TradeRes before
                        // CallEvent_End runs, so they are in place when the event ends.
                        Util.ByteMemCopy(gCardBin, ComMod.Instance.TradeRes.Data04_CardBin_06, 0);
                        Util.ByteMemCopy("0000", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);

                        // Overwrites strOutSCRData with '\0' characters, keeping its length
                        // unchanged.
                        ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

                        DravezaSCROcx1.SCR_MemClear();
                        DravezaSCROcx1.SCR_MemClear();

                        CallEvent_End();
                    }
                    else
                    {
                        SCRRejectICMSG();
                    }
                    break;

                case "GF":

                    VanMod.call_agent_log_print_rtn( string.Format("gEventChk=[{0}{1}", gEventChk.ToString(), "]"), "STAT" );
                    // "GF" has no fallback branch, so a fallback state falls through to
                    // SCRRejectICMSG. On success it copies the reader's outSCRData into the first
                    // response message field instead of the card BIN.
                    if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC))
                    {
                        labelTime.Visible = false;
                        labelStr.Visible = false;

                        Util.ByteMemCopy(DravezaSCROcx1.outSCRData, ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                        Util.ByteMemCopy("0000", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);

                        ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

                        DravezaSCROcx1.SCR_MemClear();
                        DravezaSCROcx1.SCR_MemClear();

                        CallEvent_End();
                    }
                    else
                    { 
                        SCRRejectICMSG(); 
                    }

                    break;

                case "PC":

                    VanMod.call_agent_log_print_rtn( string.Format("gEventChk=[{0}{1}", gEventChk.ToString(), "]"), "STAT" );
                    // "PC" also accepts E_ECC_MSG_SUCCESS_FALLBACK as success, and its fallback
                    // reconnect goes through PointMSR_Conn inside RequestFallback.
                    if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK))
                    { 
                        RequestFallback(); 
                    }
                    else if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_IC) ||
                             gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_SUCCESS_FALLBACK))
                    {
                        labelTime.Visible = false;
                        labelStr.Visible = false;

                        Util.ByteMemCopy(gCardBin, ComMod.Instance.TradeRes.Data04_CardBin_06, 0);
                        Util.ByteMemCopy("0000", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);

                        ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

                        DravezaSCROcx1.SCR_MemClear();
                        DravezaSCROcx1.SCR_MemClear();

                        CallEvent_End();
                    }
                    else
                    {
                        SCRRejectICMSG();
                    }

                    break;

                default:

                    VanMod.call_agent_log_print_rtn( string.Format("gEventChk=[{0}{1}", gEventChk.ToString(), "]"), "STAT" );
                    // Here success is decided by GetState_SuccessCardRead rather than by fixed
                    // states. Success leads to the PIN and signature steps and then approval,
                    // instead of ending the event directly.
                    if (gEventChk.Equals(EventChkCode_Msg.E_ECC_MSG_PROGRES_FALLBACK))
                    { 
                        RequestFallback(); 
                    }
                    else if (GetState_SuccessCardRead(gEventChk))
                    {
                        //카드 읽기 성공 시
                        labelTime.Visible = false;
                        labelStr.Visible = false;

                        string AmtData;

                        // Only CU, CD and their lower-case forms get this PIN step. D1, D2 and DC
                        // go straight to the signature step, and M3 has its own PIN step below.
                        if (ComMod.Instance.gReaderComm.Equals("CU") ||
                            ComMod.Instance.gReaderComm.Equals("cu") ||
                            ComMod.Instance.gReaderComm.Equals("CD") ||
                            ComMod.Instance.gReaderComm.Equals("cd"))
                        {
                            #region 비밀번호 입력 창 띄우기
                            // Cleared first, so a PIN block from an earlier transaction is not
                            // kept when the pad is skipped.
                            ComMod.Instance.gPinBlock = "";

                            AmtData = "";

                            // AmtData is a flag here, not an amount: "1" skips the PIN pad and "0"
                            // shows it. POSEntry "0720" always skips. "0710" skips only for the
                            // two listed AIDs, and only when the amount is at most gAmtNoCVM.
                            // Because the test is amount < limit + 1, with a limit of 50000 an
                            // amount of 50000 skips the pad and 50001 shows it.
                            string szAmount = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);

                            //포스 모드 영업 특별 상황대처 (비밀번호 생략)
                            if (POSEntry.Equals("0720"))
                            {
                                AmtData = "1";
                            }
                            //포스 모드 영업 특별 상황대처
                            else if (POSEntry.Equals("0710") && 
                                     AIDData.Equals("A000000333010103") && 
                                     Util.Val(ref szAmount) < Util.Val(ref ComMod.Instance.gAmtNoCVM) + 1)
                            {
                                AmtData = "1";
                            }
                            //포스 모드 영업 특별 상황대처
                            else if (POSEntry.Equals("0710") &&
                                     AIDData.Equals("A000000333010102") && 
                                     Util.Val(ref szAmount) < Util.Val(ref ComMod.Instance.gAmtNoCVM) + 1)
                            {
                                AmtData = "1";
                            }
                            else
                            {
                                AmtData = "0";
                            }

                            szAmount = "";

                             // A sign pad port of 0 is treated as no pad, so the PIN step is
                             // skipped and approval goes ahead without a PIN block.
                             if (!Util.Val(ref ComMod.Instance.gSignPadPort).Equals(0) && AmtData.Equals("0"))
                            {

                                frmPin m_frmPin = new frmPin();
                                m_frmPin.m_PinChk = 0;

                                MsgString = " 비밀번호 입력 대기중 입니다....";
                                labelWaitMsg.Text = MsgString;
                                labelWaitMsg.Refresh();

                                // The port number is narrowed to short for frmPin; the speed is
                                // passed as parsed by Util.Val.
                                m_frmPin.m_PortNo = (short)(Util.Val(ref ComMod.Instance.gSignPadPort));
                                m_frmPin.m_PortSpeed = Util.Val(ref ComMod.Instance.gSignPadSpeed);
                                m_frmPin.m_TranAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);

                                // m_PinVanKeyYN is "Y", with Data19_VanKey sent as m_CardNo, only
                                // when Data18_VanKeyYN is "Y", the trimmed Data19_VanKey measures
                                // 16 by Util.LenH, and the reader is CD or cd. Every other case
                                // sends "N" with the card BIN. For example, reader CU with a
                                // 16-length key still gets "N".
                                if (Util.IsEquals(ref ComMod.Instance.TradeReq.Data18_VanKeyYN, "Y"))
                                {
                                    long nVanKeyLen = Util.LenH(Util.BytAry2Str(ComMod.Instance.TradeReq.Data19_VanKey).Trim());
                                    if (nVanKeyLen.Equals(16))
                                    {
                                        if (ComMod.Instance.gReaderComm.Equals("CD") ||
                                            ComMod.Instance.gReaderComm.Equals("cd"))
                                        {
                                            m_frmPin.m_PinVanKeyYN = "Y";
                                            m_frmPin.m_CardNo = Util.BytAry2Str(ComMod.Instance.TradeReq.Data19_VanKey);
                                        }
                                        else
                                        {
                                            m_frmPin.m_PinVanKeyYN = "N";
                                            m_frmPin.m_CardNo = gCardBin;
                                        }
                                    }
                                    else
                                    {
                                        m_frmPin.m_PinVanKeyYN = "N";
                                        m_frmPin.m_CardNo = gCardBin;
                                    }
                                }
                                else
                                {
                                    m_frmPin.m_PinVanKeyYN = "N";
                                    m_frmPin.m_CardNo = gCardBin;
                                }

                                m_frmPin.m_PasswordType = "0";
                                m_frmPin.m_WorkingKey = ComMod.commerInfo.WK;
                                m_frmPin.m_PasswordLength = "0";

                                // ShowDialog blocks until the PIN form closes. m_PinChk was set to
                                // 0 beforehand, so only a -1 from the form aborts.
                                m_frmPin.ShowDialog();

                                // The result and PIN block are read out before Dispose. The block
                                // is stored in gPinBlock whether or not the user cancelled.
                                int nPinChk = m_frmPin.m_PinChk;

                                VanMod.call_agent_log_print_rtn( string.Format("frmPin.m_PinChk=[{0}{1}", nPinChk.ToString(), "]"), "STAT" );
                                ComMod.Instance.gPinBlock = m_frmPin.m_PinBlock;
                                 m_frmPin.Dispose();
                                m_frmPin = null;

                                // On -1 the response code and message are written and the form
                                // closes without calling CallEvent_End or Draveza_Approval; a
                                // signature cancel below ends the event instead.
                                if (nPinChk.Equals(-1))
                                {
                                    Util.ByteMemCopy("88ED", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                    Util.ByteMemCopy("종료키 Or 타임아웃", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                    VanMod.call_agent_log_print_rtn( string.Format("frmPin.m_PinChk=[{0}{1}{2}{3}", nPinChk.ToString(), "]", Util.BytAry2Str(ComMod.Instance.TradeRes.Data02_RespCode_04), Util.BytAry2Str(ComMod.Instance.TradeRes.Data20_RespMsg1_40)), "STAT"  );
                                    Close();
                                    return;
                                }
                            }
                            #endregion
                        }
                        else if (ComMod.Instance.gReaderComm.Equals("M3"))
                        {
                            #region 비밀번호 입력 창 띄우기
                            // For M3 the form is created up front. If the request already holds a
                            // PIN block, that block is used as is and no pad dialog is shown.
                            frmPin m_frmPin = new frmPin();
                            m_frmPin.m_PinChk = 0;
                            ComMod.Instance.gPinBlock = "";

                            // Spaces and '\0' are trimmed, so a blank or NUL-filled
                            // Data26_PinBlock_16 counts as empty.
                            var szPinBlock = Util.BytAry2Str(ComMod.Instance.TradeReq.Data26_PinBlock_16)
                                .Trim(new char[] { ' ', '\0' });

                            if (!string.IsNullOrEmpty(szPinBlock))
                            {
                                ComMod.Instance.gPinBlock = szPinBlock;
                            }
                            else
                            {
                                // The pad is also skipped when Data27_PointType_02 is "LO";
                                // gPinBlock then stays empty.
                                if (!Util.Val(ref ComMod.Instance.gSignPadPort).Equals(0) &&
                                     !Util.BytAry2Str(ComMod.Instance.TradeReq.Data27_PointType_02).Equals("LO"))
                                {

                                    MsgString = " 비밀번호 입력 대기중 입니다....";
                                    labelWaitMsg.Text = MsgString;
                                    labelWaitMsg.Refresh();

                                    m_frmPin.m_PortNo = Util.Val(ref ComMod.Instance.gSignPadPort);
                                    m_frmPin.m_PortSpeed = Util.Val(ref ComMod.Instance.gSignPadSpeed);
                                    m_frmPin.m_TranAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
                                    m_frmPin.m_CardNo = gCardBin;

                                    // The password type is "1" here, while the CU/CD path passes
                                    // "0".
                                    m_frmPin.m_PasswordType = "1";
                                    m_frmPin.m_WorkingKey = ComMod.commerInfo.WK;
                                    m_frmPin.m_PasswordLength = "0";

                                    m_frmPin.ShowDialog();

                                    int nPinChk = m_frmPin.m_PinChk;

                                    ComMod.Instance.gPinBlock = m_frmPin.m_PinBlock;
                                    m_frmPin.Dispose();
                                    m_frmPin = null;

                                    // Cancel is handled as in the CU/CD path, but with a different
                                    // response message and no log line.
                                    if (nPinChk.Equals(-1))
                                    {
                                        Util.ByteMemCopy("88ED", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                        Util.ByteMemCopy("   < 재시도 요망!> ", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                        Close();
                                        return;
                                    }
                                }
                            }
                            // With a PIN block in the request or the pad skipped, the unshown form is disposed here.
                            if (m_frmPin != null)
                            {
                                m_frmPin.Dispose();
                            }
                            #endregion
                        }

                        // The signature step covers CU, CD, their lower-case forms, D1, D2 and DC.
                        // M3 and any other code go straight to Draveza_Approval.
                        if (ComMod.Instance.gReaderComm.Equals("CU") ||
                            ComMod.Instance.gReaderComm.Equals("cu") ||
                            ComMod.Instance.gReaderComm.Equals("CD") ||
                            ComMod.Instance.gReaderComm.Equals("cd") ||
                            ComMod.Instance.gReaderComm.Equals("D1") ||
                            ComMod.Instance.gReaderComm.Equals("D2") || ComMod.Instance.gReaderComm.Equals("DC"))
                        {
                            #region 사인 입력창 띄우기
                            if (Util.IsEquals(ref ComMod.Instance.TradeReq.Data10_SignYN_01, "Y"))
                            {
                                if (!Util.Val(ref ComMod.Instance.gSignPadPort).Equals(0))
                                {
                                    // A signature is requested in three cases: gChkNoCVM is "0";
                                    // gChkNoCVM is "1" and the amount is above gAmtNoCVM; or the
                                    // reader is DC with DCCAuthType "DJ". With a limit of 50000
                                    // under "1", an amount of 50000 needs no signature and 50001
                                    // does. Any other gChkNoCVM value skips the dialog for non-DC
                                    // readers.
                                    if (ComMod.Instance.gChkNoCVM.Equals("0") 
                                        || (ComMod.Instance.gChkNoCVM.Equals("1") 
                                            && Util.Val(ref ComMod.Instance.TradeReq.Data02_Amount_08) > Util.Val(ref ComMod.Instance.gAmtNoCVM))
                                        || (ComMod.Instance.gReaderComm.Equals("DC") && Util.IsEquals(ref ComMod.Instance.TradeReq.DataDCC_DCCAuthType, "DJ")))
                                    {
                                        frmSign m_frmSign = new frmSign();

                                        // Both the form field and m_SignChk start at 0. A form
                                        // that closes without setting a result is therefore
                                        // treated as success, since only -1 and -2 abort.
                                        m_SignChk = m_frmSign.m_SignChk = 0;


                                        MsgString = " 사인 입력 대기중 입니다....";
                                        labelWaitMsg.Text = MsgString;
                                        labelWaitMsg.Refresh();

                                        m_frmSign.m_PortNo = Util.Val(ref ComMod.Instance.gSignPadPort);
                                        // Non-digit characters are removed from gSignPadSpeed
                                        // before Val, so a value such as "9600bps" becomes 9600.
                                        m_frmSign.m_PortSpeed = Util.Val(System.Text.RegularExpressions.Regex.Replace(ComMod.Instance.gSignPadSpeed, @"\D", ""));
                                        m_frmSign.m_TranAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
                                        m_frmSign.m_SignFileName = Util.BytAry2Str(ComMod.Instance.TradeReq.Data11_SignFileName_120).Trim();
                                        m_frmSign.gDelayTime = 60;

                                        m_frmSign.ShowDialog();

                                        m_SignChk = m_frmSign.m_SignChk;

                                        VanMod.call_agent_log_print_rtn( string.Format("frmSign.m_SignChk=[{0}{1}", m_SignChk.ToString(), "]"), "STAT" );
                                        m_frmSign.Dispose();
                                        m_frmSign = null;

                                        // Unlike a PIN cancel, a signature cancel wipes
                                        // strOutSCRData and ends the event through CallEvent_End
                                        // rather than closing the form.
                                        if (m_SignChk.Equals(-1) || m_SignChk.Equals(-2))
                                        {
                                            Util.ByteMemCopy("88ED", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                                            Util.ByteMemCopy("종료키 Or 타임아웃", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                                            ComMod.Instance.strOutSCRData = Util.Fill_CharToString('\0', ComMod.Instance.strOutSCRData.Length);

                                            CallEvent_End();

                                            return;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }

                        // Reached only after the PIN and signature steps have passed or been
                        // skipped.
                        Draveza_Approval();
                    }
                    else{ SCRRejectICMSG(); }

                    break;
            }
        }

        /// <summary>
        /// FallBack 발생할때
        /// </summary>
        void RequestFallback()
        {
            // Shows the time and text labels that the success branches hide, and puts the fallback
            // message in labelWaitMsg.
            m_eCurProgress = ProgressCode_Msg.E_PC_MSG_RQ_FALLBACK;
            labelTime.Visible = true;
            labelStr.Visible = true;
            labelWaitMsg.Text = " FallBack 중 입니다....";
            labelWaitMsg.Refresh();

            // labelWaitMsg was refreshed just before this, so the message is painted before the
            // wait.
            Util.Sleep(200, true);

            // Reset before reconnecting, so a later ApplyResultConn call does not see the fallback
            // state left from this read and loop back here.
            gEventChk = EventChkCode_Msg.E_ECC_MSG_NONE;

            // "PC" reconnects through PointMSR_Conn and every other reader code through MSR_Conn.
            switch (ComMod.Instance.gReaderComm)
            {
                case "PC": PointMSR_Conn(); break;
                default: MSR_Conn(); break;
            }
        }
    }
}
