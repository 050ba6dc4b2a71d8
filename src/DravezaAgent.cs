/*
 * Runs a tray-resident agent form that receives framed requests through NetMod, routes each by its
 * two-character command code to parsers, modal dialogs and reply builders, and sends the framed
 * reply back on the same socket. NetMod callbacks reach the UI thread through
 * RequestStringParsing/RequestByteParsing, which use a blocking Invoke, or through their _Sync
 * variants, which use BeginInvoke and polling; ComMod.Instance.SocketAsync picks the pair. Request
 * and reply fields live in the shared ComMod.Instance buffers. Each handler parses into TradeReq,
 * UnitReq, CatReq or CommReq, lets a dialog run, builds the reply and then calls Clear_Buff.
 * Trade, unit and CT replies are also saved in LastTradeData so that a later LT request can return
 * the most recent one. DravezaAgent_Load runs the startup checks, settings dialogs and reader
 * initialisation before the listener is opened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;

using System.Management;

using GalvaRel.Module;

namespace GalvaRel
{
    public partial class DravezaAgent : Form
    {
        /// <summary>
        /// Listener and sender used for every reply. It is created only in Init_socket, so it stays
        /// null until startup gets past the settings and reader checks, and OnClosed disposes it.
        /// </summary>
        private NetMod m_NetManager;

        /// <summary>
        /// Set to true in OnClosed and never reset. Being static, it can be read by code that holds
        /// no reference to the form.
        /// </summary>
        public static bool IsClosed = false;

        #region -- Delegate

        /// <summary>
        /// Signature shared by both parsing entry points. The delegate fields below are built
        /// lazily on first use and set back to null in OnClosed.
        /// </summary>
        public delegate void ParsingDelegate(PacketParsingEventArgs e);
        public ParsingDelegate parsingDele;
        public ParsingDelegate parsingByteDele;

        /// <summary>
        /// Carries one received packet from NetMod to the UI thread. Disposing it also disposes the
        /// StateObject and overwrites Data with zeros, so the args must not be touched once
        /// Data_Parsing or Data_Parsing_Byte returns.
        /// </summary>
        public class PacketParsingEventArgs : EventArgs, IDisposable
        {
            public byte[] Data;
            public StateObject m_cStateObject { get; set; }
            public int DataLength { get; set; }

            public PacketParsingEventArgs(StateObject _cStateObject, byte[] _Data, int _DataLength)
            {
                this.m_cStateObject = _cStateObject;
                this.Data = _Data;
                this.DataLength = _DataLength;
            }
            #region -- IDisposable Support

            private bool disposedValue = false;

            /// <summary>
            /// The disposedValue flag turns repeated calls into no-ops. With disposing false only
            /// the flag is set and nothing is released.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!this.disposedValue)
                {
                    if (disposing)
                    {
                        this.m_cStateObject.Dispose();
                        this.m_cStateObject = null;
                        this.DataLength = 0;
                        Util.ByteArraryMemset(ref this.Data, 0);
                        this.Data.Initialize();
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
            }

            #endregion
        }


        /// <summary>
        /// Posts Data_Parsing to the UI thread with BeginInvoke and then polls every 100 ms until
        /// it completes. The calling thread therefore still waits for the whole request, including
        /// any modal dialog, before returning.
        /// </summary>
        public void RequestStringParsing_Sync(PacketParsingEventArgs e)
        {
            // The delegate is created once and reused on later calls; OnClosed sets it back to
            // null.
            if (parsingDele == null)
            {
				parsingDele += new ParsingDelegate(Data_Parsing);
            }
            IAsyncResult iar = this.BeginInvoke(parsingDele, e);
            while (!iar.IsCompleted)
            {
                Util.Sleep(100, true);
            }
        }

        /// <summary>
        /// Byte-path twin of RequestStringParsing_Sync: it posts Data_Parsing_Byte and polls until
        /// that completes.
        /// </summary>
        public void RequestByteParsing_Sync(PacketParsingEventArgs e)
        {
            if (parsingByteDele == null)
            {
                parsingByteDele += new ParsingDelegate(Data_Parsing_Byte);
            }
            IAsyncResult iar = this.BeginInvoke(parsingByteDele, e);
            while (!iar.IsCompleted)
            {
                Util.Sleep(100, true);
            }
        }

        /// <summary>
        /// Used when ComMod.Instance.SocketAsync is true. Control.Invoke marshals the call to the
        /// UI thread and blocks until Data_Parsing returns.
        /// </summary>
        public void RequestStringParsing(PacketParsingEventArgs e)
        {
            if (parsingDele == null)
            {
				parsingDele += new ParsingDelegate(Data_Parsing);
            }
            this.Invoke(parsingDele, e);
        }

        /// <summary>
        /// Byte-path counterpart of RequestStringParsing, dispatching to Data_Parsing_Byte.
        /// </summary>
        public void RequestByteParsing(PacketParsingEventArgs e)
        {
            if (parsingByteDele == null)
            {
                parsingByteDele += new ParsingDelegate(Data_Parsing_Byte);
            }
            this.Invoke(parsingByteDele, e);
        }

        #endregion

        public DravezaAgent()
        {
            InitializeComponent();

            // The log path is set right after the controls exist, so the logging in
            // DravezaAgent_Load already has a target.
            ComMod.Instance.LOG_PATH = ComMod.Instance.GetLogPath();
        }

        /// <summary>
        /// Hides the form without closing it: the window is minimised and made fully transparent,
        /// and the tray icon stays usable.
        /// </summary>
        private void button_Back_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
            this.Opacity = 0;
        }

        private void buttonManualSend_Click(object sender, EventArgs e)
        {
            // Shown modally without parsing any request first, so the dialog works with whatever
            // ComMod.Instance holds at that moment.
            var form = new frmMSg();
            form.ShowDialog();

            form.Dispose();
            
        }

        #region Common

        /// <summary>
        /// Takes four characters starting at offset 2 of the text and converts them with Util.Val.
        /// </summary>
        private int Get_DataSize(string rBuff)
        {
            string buffs = "";
            Util.MidH(ref rBuff, out buffs, 2, 4);
            int tempDataSize = Util.Val(buffs);
            buffs = "";
            return tempDataSize;
        }
        /// <summary>
        /// Disables the tray menu for the whole request, so no settings dialog can be opened from
        /// the tray while a request is in progress. Afterwards it disposes the args, which also
        /// disposes the connection's StateObject.
        /// </summary>
        private void Data_Parsing(PacketParsingEventArgs e)
        {
            contextMenuStrip1.Enabled = false;

			Data_Parsing(e.m_cStateObject, e.Data, e.DataLength);

            e.Dispose();
            e = null;

            contextMenuStrip1.Enabled = true;
        }

        /// <summary>
        /// Dispatches on the command characters at offsets 1-2 of the frame. Most branches parse
        /// the request into ComMod.Instance, show a modal dialog, and only after it closes build
        /// and send the reply. Unknown commands get the five-NAK reply.
        /// </summary>
        private void Data_Parsing(StateObject handler, byte[] rBuff, int PLen)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "==================", Util.GetVarsionString(), "=================="), readLogType.STAT);

            // The amount boxes are blanked first, so a request that is rejected never shows the
            // previous trade's values.
            ClsToText();

            byte[] bytReqType = new byte[1];
            string tempReqType = Get_CommandID(rBuff);
            switch (tempReqType)
            {
				// Status check: ST_Process answers with three fixed 'Y' flags regardless of what
				// Parsing_Status reads.
				case "ST":
					this.label_Title.Text = "상태체크";
					Parsing_Status(rBuff);
					ST_Process(handler.workSocket, rBuff, PLen);
				break;
				case "LT":
					this.label_Title.Text = "이전거래 조회";
				
					// Loads the last saved reply, and the checks below turn its state into a
					// result code. No saved spec gives LT01, an empty tranCode gives LT02, and an
					// unknown type gives LT03. Types 0, 1 and 2 (trade, unit, CT) return the
					// stored bytes with result 0000.
					LastTradeData.LoadTradeData();
					
					Util.ByteMemCopy(tempReqType, ComMod.Instance.UnitRes.Command_ID, 0);
					// The saved transaction code goes into UnitReq.Tran_ID because Make_Unit
					// echoes that field in the reply.
					Util.ByteMemCopy(LastTradeData.tranCode, ComMod.Instance.UnitReq.Tran_ID, 0);
					// The stored type is written as two digits, so type 1 becomes '01' in
					// SubTran_ID.
					Util.ByteMemCopy(LastTradeData.type.ToString().PadLeft(2, '0'), ComMod.Instance.UnitRes.SubTran_ID, 0);

					if (LastTradeData.spec == null)
					{
						Util.ByteMemCopy("0000", ComMod.Instance.UnitRes.Data_Size, 0);
						Util.ByteMemCopy("LT01", ComMod.Instance.UnitRes.resCode, 0);	
					}
					else if (LastTradeData.tranCode.Equals(string.Empty))
					{
						Util.ByteMemCopy("0000", ComMod.Instance.UnitRes.Data_Size, 0);
						Util.ByteMemCopy("LT02", ComMod.Instance.UnitRes.resCode, 0);
					}
					else if (LastTradeData.type == 0 || LastTradeData.type == 1 || LastTradeData.type == 2)
					{
						// The length is written as four zero-padded digits, so a 443-byte spec
						// gives '0443'. Make_Unit later recomputes Data_Size from the length of
						// UnitRes.data.
						Util.ByteMemCopy(LastTradeData.spec.Length.ToString().PadLeft(4, '0'), ComMod.Instance.UnitRes.Data_Size, 0);
						Util.ByteMemCopy("0000", ComMod.Instance.UnitRes.resCode, 0);
						Util.ByteMemCopy(LastTradeData.spec, ComMod.Instance.UnitRes.data, 0);
						Util.ByteMemCopy(LastTradeData.spec, ComMod.Instance.UnitRes.bytData, 0);
					}
					else
					{
						Util.ByteMemCopy("0000", ComMod.Instance.UnitRes.Data_Size, 0);
						Util.ByteMemCopy("LT03", ComMod.Instance.UnitRes.resCode, 0);
					}
					// LT_Process does not save LastTradeData, so repeated LT requests keep
					// returning the same earlier reply.
					LT_Process(handler.workSocket, tempReqType, "", PLen);
				break;
				case "UT":
					// gReaderComm is set before the dialog opens. PosEndEvent also reads it to
					// decide whether an ESC should be forwarded to an open dialog.
					ComMod.Instance.gReaderComm = tempReqType;
					Parsing_Unit(rBuff);
					var frmU = new frmUnit();
					frmU.ShowDialog();
					// The reply is built only after frmUnit closes, from the contents of
					// ComMod.Instance.UnitRes.
					UT_Process(handler.workSocket, tempReqType, Util.BytAry2Str(rBuff), PLen);
					frmU.Dispose();
				break;
				case "RI":
					// RI is mapped to the CK service for the dialog and the title. Trade_Process
					// still receives 'RI', so the reply carries RI as its command.
					ComMod.Instance.gReaderComm = "CK";
					label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);
					Parsing_Trade(rBuff);
					var frmMsq = new frmMSg();
					frmMsq.ShowDialog();
					Trade_Process(handler.workSocket, tempReqType, Util.BytAry2Str(rBuff), PLen);
					frmMsq.Dispose();
				break;
				case "BN":
				case "GF":
				case "PC":
					ComMod.Instance.gReaderComm = tempReqType;
					label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);
					Parsing_Trade(rBuff);
					var frmMsg_1 = new frmMSg();
					frmMsg_1.ShowDialog();
					Trade_Process(handler.workSocket, tempReqType, Util.BytAry2Str(rBuff), PLen);
					frmMsg_1.Dispose();
				break;
				case "D1":
				case "D2":
				case "DF":
				case "DC":
				case "CU":
				case "CD":
				case "cu":
				case "cd":
				case "MQ":
				case "MS":
				case "MR":
				case "M3":
				case "M4":
				case "MC":
				case "MD":
				case "ME":
				case "RP":
				case "SQ":
				case "S3":
				case "S4":
				case "KQ":
				case "K3":
				case "K4":
				case "GQ":
				case "G3":
				case "G4":
				case "C1":
				case "ZP":
				case "ZR":
				case "ZQ":
				case "df":
                    // These commands share one flow. When the request carries a non-blank Cat ID
                    // that Sch_CatID rejects, only the five-NAK reply is sent and no dialog opens.
                    ComMod.Instance.gReaderComm = tempReqType;
					label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);
					Parsing_Trade(rBuff);
					if (!ComMod.Instance.gCatID.Trim().Equals(string.Empty))
					{
						if (ComMod.Instance.Sch_CatID(ComMod.Instance.gCatID).Equals(false))
						{
							NAK5_Send(handler.workSocket);
							// break leaves the switch here, so both the dialog and Trade_Process
							// are skipped.
							break;
						}
					}
					var frmMsg_2 = new frmMSg();
					frmMsg_2.ShowDialog();
					Trade_Process(handler.workSocket, tempReqType, Util.BytAry2Str(rBuff), PLen);
					frmMsg_2.Dispose();
				break;
				case "CC":
				case "CR":
					ComMod.Instance.gReaderComm = tempReqType;
					label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);
					Parsing_Trade(rBuff);
					if (!ComMod.Instance.gCatID.Trim().Equals(string.Empty))
					{
						if (ComMod.Instance.Sch_CatID(ComMod.Instance.gCatID).Equals(false))
						{
							NAK5_Send(handler.workSocket);
							break;
						}
					}
					// CC and CR pass the same Cat ID check but collect their input through
					// frmCashId instead of frmMSg.
					var frmCash = new frmCashId();
					frmCash.ShowDialog();
					Trade_Process(handler.workSocket, tempReqType, Util.BytAry2Str(rBuff), PLen);
					frmCash.Dispose();
				break;
				default:
					// Any command not listed above is answered with the NAK reply instead of a
					// framed response.
					NAK5_Send(handler.workSocket);
				break;
			}
        }

        /// <summary>
        /// Same wrapping as the string path: the tray menu is off while the CT request runs, and
        /// the args are disposed afterwards.
        /// </summary>
        private void Data_Parsing_Byte(PacketParsingEventArgs e)
		{
            contextMenuStrip1.Enabled = false;

			Data_Parsing_Byte(e.m_cStateObject, e.Data, e.DataLength);

            e.Dispose();

            contextMenuStrip1.Enabled = true;
        }

        /// <summary>
        /// The byte path accepts only CT, reading the command directly from bytes 1-2. Whatever the
        /// outcome, the connection's StateObject is disposed here and a full garbage collection
        /// with finalizer wait is forced.
        /// </summary>
        private void Data_Parsing_Byte(StateObject handler, byte[] rBuff, int PLen)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "==================", Util.GetVarsionString(), "=================="), readLogType.STAT);
            ClsToText();

            byte[] bytReqType = new byte[1];
            string tempReqType = Util.ByteArraryToString(ref rBuff, 1, 2);
            byte[] bytBuffer = new byte[1];
            byte[] bytMnemonicBuff = new byte[1];
            if (tempReqType == "CT") // 증빙일 때 바이트 배열 형태로 나옴, XMl테스트가 필요해서 파싱 만듬 2021.06.01
            {
                // CT flow: the fixed fields are parsed, frmMsgByte runs modally, and the reply
                // from Make_Cat is sent after it closes.
                Parsing_CT(rBuff);
                var frmByte = new frmMsgByte();
                frmByte.ShowDialog();
                CT_Process(handler.workSocket, tempReqType);
                frmByte.Dispose();
            }
            else
            {
                NAK5_Send(handler.workSocket);
            }
            handler.Dispose();
            handler = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

		/// <summary>
		/// Negative acknowledgement: the payload is the NAK control character repeated five times,
		/// with no header, size or LRC.
		/// </summary>
		private void NAK5_Send(Socket handler)
        {
            VanMod.call_agent_log_print_rtn("NAK5_Send", readLogType.STAT);
            m_NetManager.Send(handler, string.Format("{0}{0}{0}{0}{0}", (char)Util.NAK));
        }

        /// <summary>
        /// Builds the trade reply and records it as the last reply before sending it. Afterwards
        /// the shared buffers are cleared so the next request starts empty.
        /// </summary>
        private void Trade_Process(Socket handler, string ReqType, string rBuff, long PLen)
        {
            var sRes = Make_Trade(ReqType);
            // Type 0 is the value the LT branch treats as a trade reply.
            LastTradeData.type = 0;
            // The key is the request's command id, for example 'D1', which an LT reply later
            // returns in Tran_ID.
            LastTradeData.tranCode = Util.BytAry2Str(ComMod.Instance.TradeReq.Command_ID);

            // The reply is stored and saved before Send is called.
            LastTradeData.spec = Util.Str2BytAry(sRes);
            LastTradeData.SaveTradeData();

            m_NetManager.Send(handler, sRes);

            ComMod.Instance.Clear_Buff();
            sRes = "A";
            sRes = " ";
            sRes = Util.Fill_CharToString((char)0, 1);
            sRes = "";
        }
        /// <summary>
        /// Frame layout: STX, a two-character command, a four-digit body length, the body fields in
        /// fixed order, then one LRC byte from Util.Make_Crc_Array over everything before it. The
        /// first Data_Size assignment measures the still-empty sRes and is replaced once the body
        /// is complete.
        /// </summary>
        private string Make_Trade(string TradeType)
        {
            string sRes = "";
            string sResult = "";

            ComMod.Instance.TradeRes.Header_ID = Util.STX;// 0x02;
            Util.ByteMemCopy(TradeType, ComMod.Instance.TradeRes.Command_ID, 0);
            ComMod.Instance.TradeRes.Data_Size = Util.Str2BytAry(string.Format("{0:D4}", Util.LenH(ref sRes)));
            sRes = "";

			// A Cat ID from the request takes priority; otherwise the configured terminal number
			// fills the first field. Both are strings, so Fill_Data pads or cuts them to exactly
			// eight characters: '1234' becomes '1234' plus four spaces.
			if (!ComMod.Instance.gCatID.Trim().Equals(string.Empty))
			{
				sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.gCatID, " ", 8));
			}
			else
			{
				sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.gTerminalNo, " ", 8));
			}

            // Each number below is the field's nominal width. The string and single-byte Fill_Data
            // overloads pad or cut to it; a byte-array field keeps the length of its decoded text.
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data02_RespCode_04, " ", 4));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data03_WCC_01, " ", 1));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data04_CardBin_06, " ", 6));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data05_Monthly_02, " ", 2));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data06_Amount_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data07_Vat_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data08_Tip_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data09_balance_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data10_AapprovalNo_13, " ", 13));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data11_TradeDate_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data12_OrgDate_06, " ", 6));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data13_OrgAppNo_13, " ", 13));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data14_PurchaseCD_02, " ", 2));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data15_PurchaseNm_20, " ", 20));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data16_IssueCD_02, " ", 2));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data17_IssueNm_20, " ", 20));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data18_CommerNo_20, " ", 20));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data19_TradeSeqNo_06, " ", 6));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data20_RespMsg1_40, " ", 40));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data21_RespMsg2_80, " ", 80));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data22_TradeNum_06, " ", 6));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data23_TradeReqDate_08, " ", 8));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data24_TradeReqTime_06, " ", 6));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data25_VanKey_16, " ", 16));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data26_BarcodeNumber_30, " ", 30));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data27_ReceiptYN_01, " ", 1));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data28_Token_32, " ", 32));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data29_GreenCardPoint_40, " ", 40));
            sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.Data30_CardCompanyTradeNum_12, " ", 12));

            // DCC commands (DF, DC and lowercase df) append a further block of DCC fields. Every
            // other command ends its body after the card company trade number.
            if (Util.IsEquals(ref ComMod.Instance.TradeRes.Command_ID, "DF") ||
                Util.IsEquals(ref ComMod.Instance.TradeRes.Command_ID, "DC") ||
                Util.IsEquals(ref ComMod.Instance.TradeRes.Command_ID, "df"))
            {
                // 03.19.2019 DCC 부가 정보 
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_BrandGubun, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_LocalCode, " ", 3));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_LocalCodeNumber, " ", 3));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_LocalAmount, " ", 12));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_LocalAmountMinor, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_ExchangeRate, " ", 9));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_ExchangeRateMinor, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_InvertedRate, " ", 9));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_InvertedRateMinor, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_InvertedRateDisplayUnit, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_MarkupPercentage, " ", 8));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_MarkupPercentageDisplayUnit, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_ServiceProvider, " ", 1));
                sRes = Util.StringFormat("{0}{1}", sRes, Fill_Data(ref ComMod.Instance.TradeRes.DataDCC_DCCAuthType, " ", 2));
            }

            // The body length as measured by Util.LenH, written as four digits: a body of 520
            // gives '0520'.
            ComMod.Instance.TradeRes.Data_Size = Util.Str2BytAry(string.Format("{0:D4}", Util.LenH(ref sRes)));
            sResult = Util.StringFormat("{0}{1}{2}{3}", Util.BytAry2Str(ComMod.Instance.TradeRes.Header_ID), Util.BytAry2Str(ComMod.Instance.TradeRes.Command_ID), Util.BytAry2Str(ComMod.Instance.TradeRes.Data_Size), sRes);

            byte[] bytesTemp2 = Util.Str2BytAry(sResult);
            // The LRC covers the header, command, size and body. It is appended afterwards, so it
            // is not part of its own input.
            ComMod.Instance.TradeRes.Lrc = (byte)Util.Make_Crc_Array(bytesTemp2, bytesTemp2.Length);

            sResult = Util.StringFormat("{0}{1}", sResult, Util.BytAry2Str(ComMod.Instance.TradeRes.Lrc));
            sRes = "";
            return sResult;
        }

		/// <summary>
		/// NUL characters are first turned into fChar and then the whole value is trimmed, so with
		/// fChar ' ' any NUL padding disappears. The result is right-padded with spaces or cut to
		/// fcnt. For example, '12' followed by two NULs with fcnt 6 becomes '12' plus four spaces,
		/// and 'ABCDEFGH' with fcnt 4 becomes 'ABCD'.
		/// </summary>
		private string Fill_Data(ref string fBuff, string fChar, int fcnt)
		{
			string tStr = "";
			tStr = fBuff.Replace(Util.Fill_CharToString((char)0, 1), fChar).Trim();
			if (tStr.Length < fcnt)
			{
				tStr = Util.StringFormat("{0}{1}", tStr, Util.Space(fcnt - tStr.Length));
			}
			else if(tStr.Length > fcnt)
			{
				tStr = tStr.Substring(0, fcnt);
			}

			return tStr;
		}

		/// <summary>
		/// Decodes the array with Util.BytAry2Str and applies the string overload with the decoded
		/// length as the width. NULs and outer spaces therefore end up as trailing spaces at the
		/// same overall length.
		/// </summary>
		private string Fill_Data(ref byte[] fBuff, string fChar, int fcnt)
		{
            string tStr = Util.BytAry2Str(fBuff);
            string retStr = Fill_Data(ref tStr, fChar, tStr.Length);
			tStr = "";
			return retStr;
		}
		/// <summary>
		/// A single-byte field is decoded to text and then padded or cut to fcnt by the string
		/// overload.
		/// </summary>
		private string Fill_Data(ref byte fBuff, string fChar, int fcnt)
		{
            string tStr = Util.BytAry2Str(fBuff);
			var retStr = Fill_Data(ref tStr, fChar, fcnt);
			tStr = "";
			return retStr;
		}

		/// <summary>
		/// Fixed-offset decoder for trade requests. Without the DCC block the fields end at offset
		/// 440 and the LRC is read at 442, so the buffer must hold at least 443 bytes. With the DCC
		/// block the LRC sits at 505, so the buffer needs 506 bytes. A shorter buffer makes
		/// Array.Copy or the indexer throw.
		/// </summary>
		internal void Parsing_Trade(byte[] rBuff)
        {
            // The Cat ID and the trade reply buffer are reset first, so a request without a Cat ID
            // never inherits the previous one.
            ComMod.Instance.gCatID = "";
            // Reply fields are filled with NUL, which Fill_Data later turns into spaces for any
            // field not set before Make_Trade runs.
            ComMod.Instance.cls_TradeRes(Util.Fill_CharToString((char)0, 1));

            int cnt = 0;
            ComMod.Instance.TradeReq.Header_ID = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Command_ID, 0, 2);
            cnt += 2;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data_Size, 0, 4);
            cnt += 4;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data01_Monthly_02, 0, 2);
            cnt += 2;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data02_Amount_08, 0, 8);
            cnt += 8;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data03_Vat_08, 0, 8);
            cnt += 8;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data04_Tip_08, 0, 8);
            cnt += 8;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data05_OrgDate_06, 0, 6);
            cnt += 6;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data06_AapprovalNo_13, 0, 13);
            cnt += 13;
            ComMod.Instance.TradeReq.Data07_TradeCode_01 = rBuff[cnt++];
            ComMod.Instance.TradeReq.Data08_PrintYN_01 = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data09_CashID_20, 0, 20);

            // The cash ID occupies offsets 54-73. Besides the raw bytes, a trimmed text copy goes
            // to gCashID.
            Util.MidH(ref rBuff, out ComMod.Instance.gCashID, cnt, 20);
            ComMod.Instance.gCashID = ComMod.Instance.gCashID.Trim();

            cnt += 20;
            ComMod.Instance.TradeReq.Data10_SignYN_01 = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data11_SignFileName_120, 0, 120);
            cnt += 120;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data12_CatID_08, 0, 8);

            // The Cat ID at offsets 195-202 is also kept trimmed in gCatID, which drives the
            // Sch_CatID check and the first field of the trade reply.
            Util.MidH(ref rBuff, out ComMod.Instance.gCatID, cnt, 8);
            ComMod.Instance.gCatID = ComMod.Instance.gCatID.Trim();

            cnt += 8;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data13_TradeNum, 0, 6);
            cnt += 6;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data14_TradeReqDate, 0, 8);
            cnt += 8;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data15_TradeReqTime, 0, 0x6);
            cnt += 6;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data16_OilInfo, 0, 14);
            cnt += 14;
            ComMod.Instance.TradeReq.Data17_ReaderType = rBuff[cnt++];
            ComMod.Instance.TradeReq.Data18_VanKeyYN = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data19_VanKey, 0, 16);
            cnt += 16;
            ComMod.Instance.TradeReq.Data20_OilYN = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data21_TicketNumber, 0, 2);
            cnt += 2;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data22_BarcodeNumber, 0, 30);
            cnt += 30;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data23_IssuerName, 0, 20);
            cnt += 20;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data24_SKTGoodsCode, 0, 14);
            cnt += 14;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data25_DiscountType, 0, 4);
            cnt += 4;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data26_PinBlock_16, 0, 16);
            cnt += 16;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data27_PointType_02, 0, 2);
            cnt += 2;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data28_VoucherData_55, 0, 55);
            cnt += 55;
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data29_PointAmt_08, 0, 8);
            cnt += 8;
            ComMod.Instance.TradeReq.Data30_TokenYN_01 = rBuff[cnt++];
            Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.Data31_Token_32, 0, 32);
            cnt += 32;
            ComMod.Instance.TradeReq.Data32_PointSaveType_01 = rBuff[cnt++];

            // DCC requests add 63 bytes, so the last field ends at offset 504 instead of 441.
            if (Util.IsEquals(ref ComMod.Instance.TradeReq.Command_ID, "DF") || Util.IsEquals(ref ComMod.Instance.TradeReq.Command_ID, "df") || Util.IsEquals(ref ComMod.Instance.TradeReq.Command_ID, "DC"))
            {
                // DCC 03.19.2019 부가정보
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_CurrencyCode, 0, 2);
                cnt += 2;
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_DCCAuthType, 0, 2);
                cnt += 2;
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_LocalCode, 0, 3);
                cnt += 3;
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_LocalCodeNumber, 0, 3);
                cnt += 3;
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_LocalAmount, 0, 12);
                cnt += 12;
                ComMod.Instance.TradeReq.DataDCC_LocalAmountMinor = rBuff[cnt++];
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_ExchangeRate, 0, 9);
                cnt += 9;
                ComMod.Instance.TradeReq.DataDCC_ExchangeRateMinor = rBuff[cnt++];
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_InvertedRate, 0, 9);
                cnt += 9;
                ComMod.Instance.TradeReq.DataDCC_InvertedRateMinor = rBuff[cnt++];
                ComMod.Instance.TradeReq.DataDCC_InvertedRateDisplayUnit = rBuff[cnt++];
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_MarkupPercentage, 0, 8);
                cnt += 8;
                ComMod.Instance.TradeReq.DataDCC_MarkupPercentageDisplayUnit = rBuff[cnt++];
                ComMod.Instance.TradeReq.DataDCC_ServiceProvider = rBuff[cnt++];
                Array.Copy(rBuff, cnt, ComMod.Instance.TradeReq.DataDCC_DepositDate, 0, 8);
                cnt += 8;
                ComMod.Instance.TradeReq.DataDCC_MarkupPercentagePrintYN = rBuff[cnt++];
            }

            // One byte between the last field and the LRC is skipped. Without DCC, byte 441 is
            // passed over and the LRC comes from 442.
            cnt++;

            ComMod.Instance.TradeReq.Lrc = rBuff[cnt];

            // Form에 표시
            ParsingToText();
        }
        /// <summary>
        /// Called at the start of each request so that the boxes never mix values from two
        /// requests.
        /// </summary>
        private void ClsToText()
        {
            textBox_Monthly.Text = "";
            textBox_Aomunt.Text = "";
            textBox_Vat.Text = "";
            textBox_Tip.Text = "";
        }

        /// <summary>
        /// Shows the decoded request values exactly as sent, with no number formatting: an
        /// installment '00' and an amount '00010000' appear unchanged.
        /// </summary>
        private void ParsingToText()
        {
            textBox_Monthly.Text = Util.BytAry2Str(ComMod.Instance.TradeReq.Data01_Monthly_02);
            textBox_Aomunt.Text = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
            textBox_Vat.Text = Util.BytAry2Str(ComMod.Instance.TradeReq.Data03_Vat_08);
            textBox_Tip.Text = Util.BytAry2Str(ComMod.Instance.TradeReq.Data04_Tip_08);
        }
		//20160926
		private void Parsing_Status(string rBuff)
		{
			// String form of the status decoder. Data_Size counts four more than the payload, so
			// '0007' gives 3 data characters at offset 7 and the LRC at offset 10.
			Util.MidH(ref rBuff, out ComMod.Instance.CommReq.Header_ID, 0, 1);
			Util.MidH(ref rBuff, out ComMod.Instance.CommReq.Command_ID, 1, 2);
			Util.MidH(ref rBuff, out ComMod.Instance.CommReq.Data_Size, 3, 4);
			Util.MidH(ref rBuff, out ComMod.Instance.CommReq.data, 7, Util.Val(ref ComMod.Instance.CommReq.Data_Size) - 4);
			Util.MidH(ref rBuff, out ComMod.Instance.CommReq.Lrc, 7 + Util.Val(ref ComMod.Instance.CommReq.Data_Size) - 4, 1);
		}

		/// <summary>
		/// Byte form used by the ST branch. The header fields need at least 7 bytes. The payload
		/// copy is clamped by BoundedLength, and the LRC is read only when its index lies inside
		/// the buffer, so a short or mis-sized frame leaves the old Lrc in place.
		/// </summary>
		private void Parsing_Status(byte[] rBuff)
		{
			ComMod.Instance.CommReq.Header_ID = rBuff[0];
			Array.Copy(rBuff, 1, ComMod.Instance.CommReq.Command_ID, 0, 2);
			Array.Copy(rBuff, 3, ComMod.Instance.CommReq.Data_Size, 0, 4);
			// Example: Data_Size '0005' gives declaredSize 1, one data byte at offset 7 and the
			// LRC at offset 8.
			int declaredSize = Util.Val(ref ComMod.Instance.CommReq.Data_Size) - 4;
			Array.Copy(rBuff, 7, ComMod.Instance.CommReq.data, 0, BoundedLength(rBuff, 7, ComMod.Instance.CommReq.data, declaredSize));
			int lrcIndex = 7 + declaredSize;
			if (lrcIndex >= 0 && lrcIndex < rBuff.Length)
			{
				ComMod.Instance.CommReq.Lrc = rBuff[lrcIndex];
			}
		}

		/// <summary>
		/// Clamps a copy length to what both arrays can hold and never returns less than zero. With
		/// a source length of 20, srcIndex 7, a destination length of 100 and a requested 50, it
		/// returns 13; a requested -2 gives 0.
		/// </summary>
		private static int BoundedLength(byte[] src, int srcIndex, byte[] dst, int length)
		{
			int available = Math.Min(src.Length - srcIndex, dst.Length);
			return Math.Max(0, Math.Min(length, available));
		}

		/// <summary>
		/// The status reply never depends on the request, because all three flags are fixed to 'Y'.
		/// </summary>
		private void ST_Process(Socket handler, byte[] rBuff, int PLen)
        {
            string sResult = "";
            string gloader = "";
            string sMulti = "";
            string mvi_sub_val = "";

            gloader = "Y";
			sMulti = "Y";
            mvi_sub_val = "Y";

            // The three values are passed in the order Make_Status concatenates them, giving the
            // data 'YYY'.
            sResult = Make_Status(gloader, sMulti, mvi_sub_val);

			m_NetManager.Send(handler, sResult);

			sResult = "";
		}

		/// <summary>
		/// Writes the unit reply into a 4096-byte buffer prefilled with spaces and returns the
		/// whole buffer, so every byte past the written part is a space. Fields go in this order:
		/// STX, command, Data_Size, Tran_ID, SubTran_ID, resCode, then bytData when UNIT_BYTE_MODE
		/// is 'Y' and data otherwise.
		/// </summary>
		private byte[] Make_Unit(string TradeType)
		{
			int cntr = 0;
			byte[] Resp = new byte[0x1000];

			Util.ByteArraryMemset(ref Resp, 0x20);

			ComMod.Instance.UnitRes.Header_ID = Util.STX;// 0x02;
			ComMod.Instance.UnitRes.Command_ID = Util.Str2BytAry(TradeType); // "UT"
			// Data_Size is taken from the length of UnitRes.data as four invariant-culture digits,
			// replacing any value set earlier, such as the one written by the LT branch.
			ComMod.Instance.UnitRes.Data_Size = Util.Str2BytAry(Util.LenH(ref ComMod.Instance.UnitRes.data).ToString("0000", CultureInfo.InvariantCulture));

			// Echoes the request's transaction id; for LT this is the saved tranCode that
			// Data_Parsing copied in.
			ComMod.Instance.UnitRes.Tran_ID = ComMod.Instance.UnitReq.Tran_ID;

			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.UnitRes.Header_ID);
			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.UnitRes.Command_ID);
			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.UnitRes.Data_Size);

			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.UnitRes.Tran_ID);
			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.UnitRes.SubTran_ID);
			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.UnitRes.resCode);
			if(ComMod.Instance.UNIT_BYTE_MODE.Equals("Y"))
			{
				cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.UnitRes.bytData);
			}
			else
			{
				cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.UnitRes.data);
			}

			// The LRC is computed over Util.LenH(ref Resp) bytes of the buffer and then appended
			// at the current write position.
			ComMod.Instance.UnitRes.Lrc = (byte)Util.Make_Crc_Array(Resp, (int)Util.LenH(ref Resp));
			cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.UnitRes.Lrc);

			return Resp;
		}

		/// <summary>
		/// Fixed layout: header at 0, command 1-2, spec size 3-6, Tran_ID 7-8, two address fields
		/// 9-29, flags and texts up to 324, SubTran_ID 325-326, Data_Size 327-330 and data from
		/// 331. The fixed part needs at least 331 bytes. The data copy is clamped, and the LRC at
		/// 331 plus Data_Size is read only if it lies inside the buffer.
		/// </summary>
		private void Parsing_Unit(byte[] rBuff)
		{
			ComMod.Instance.UnitReq.Header_ID = rBuff[0];
			Array.Copy(rBuff, 1, ComMod.Instance.UnitReq.Command_ID, 0, 2);
			Array.Copy(rBuff, 3, ComMod.Instance.UnitReq.Spec_Size, 0, 4);
			Array.Copy(rBuff, 7, ComMod.Instance.UnitReq.Tran_ID, 0, 2);
			Array.Copy(rBuff, 9, ComMod.Instance.UnitReq.AddressNO1, 0, 15);
			Array.Copy(rBuff, 24, ComMod.Instance.UnitReq.AddressNO2, 0, 6);
			ComMod.Instance.UnitReq.UIMode = rBuff[30];
			Array.Copy(rBuff, 31, ComMod.Instance.UnitReq.TimeOut, 0, 2);
			ComMod.Instance.UnitReq.SignYN = rBuff[33];
			Array.Copy(rBuff, 34, ComMod.Instance.UnitReq.SignFileName, 0, 120);
			Array.Copy(rBuff, 154, ComMod.Instance.UnitReq.GroupCode, 0, 10);
			Array.Copy(rBuff, 164, ComMod.Instance.UnitReq.TitleMsg, 0, 80);
			Array.Copy(rBuff, 244, ComMod.Instance.UnitReq.SubTitleMsg, 0, 80);
			ComMod.Instance.UnitReq.TwoTrackYN = rBuff[324];
			Array.Copy(rBuff, 325, ComMod.Instance.UnitReq.SubTran_ID, 0, 2);
			Array.Copy(rBuff, 327, ComMod.Instance.UnitReq.Data_Size, 0, 4);
			// Here Data_Size is the plain payload length with no offset, unlike the status frame:
			// '0010' means 10 data bytes and the LRC at 341.
			int declaredSize = Util.Val(ref ComMod.Instance.UnitReq.Data_Size);
			Array.Copy(rBuff, 331, ComMod.Instance.UnitReq.data, 0, BoundedLength(rBuff, 331, ComMod.Instance.UnitReq.data, declaredSize));

			int lrcIndex = 331 + declaredSize;
			if (lrcIndex >= 0 && lrcIndex < rBuff.Length)
			{
				ComMod.Instance.UnitReq.Lrc = rBuff[lrcIndex];
			}
		}

		/// <summary>
		/// Sends the reply to a unit request and records it as LastTradeData type 1, keyed by the
		/// request's Tran_ID, so that an LT request can return it.
		/// </summary>
		private void UT_Process(Socket handler, string ReqType, string rBuff, long PLen)
		{
			Byte[] Resp;

			Resp = Make_Unit(ReqType);
            LastTradeData.type = 1;

            LastTradeData.tranCode = Util.BytAry2Str(ComMod.Instance.UnitReq.Tran_ID);
            LastTradeData.spec = Resp;
            // This save must stay before the ByteMemSet calls below, which overwrite Resp, the
            // array that spec refers to.
            LastTradeData.SaveTradeData();

            m_NetManager.Send(handler, Resp);

			ComMod.Instance.Clear_Buff();
			// After sending, the reply buffer is overwritten in three passes, ending with zero.
			Util.ByteMemSet(Resp, 0, 65, Resp.Length);
			Util.ByteMemSet(Resp, 0, 32, Resp.Length);
			Util.ByteMemSet(Resp, 0, 0, Resp.Length);
			Resp.Initialize();
		}

		/// <summary>
		/// Sends the reply that Data_Parsing prepared in UnitRes for the LT command. Unlike
		/// UT_Process it does not save LastTradeData, so the stored record stays as it was.
		/// </summary>
		private void LT_Process(Socket handler, string ReqType, string rBuff, long PLen)
		{
			Byte[] Resp;
			
			Resp = Make_Unit(ReqType);
			
			m_NetManager.Send(handler, Resp);
			
			ComMod.Instance.Clear_Buff();
			Util.ByteMemSet(Resp, 0, 65, Resp.Length);
			Util.ByteMemSet(Resp, 0, 32, Resp.Length);
			Util.ByteMemSet(Resp, 0, 0, Resp.Length);
			Resp.Initialize();
		}

        /// <summary>
        /// Same layout as Make_Unit but for CT. Data_Size is fixed at '2048', Tran_ID is fixed at
        /// 'CT', and CatRes.data is always the payload.
        /// </summary>
        private byte[] Make_Cat(string TradeType)
        {
            byte[] Resp = new byte[0x1000];
            int cntr = 0;

            Util.ByteArraryMemset(ref Resp, 0x20);

            ComMod.Instance.CatRes.Header_ID = Util.STX;// 0x02;
            ComMod.Instance.CatRes.Command_ID = Util.Str2BytAry(TradeType); // "CT"
            ComMod.Instance.CatRes.Data_Size = Util.Str2BytAry(string.Format("{0:D4}", 2048));

            ComMod.Instance.CatRes.Tran_ID = Util.Str2BytAry("CT");

            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.CatRes.Header_ID);
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.Command_ID);
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.Data_Size);

            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.Tran_ID);
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.SubTran_ID);
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.resCode);
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ref ComMod.Instance.CatRes.data);

            ComMod.Instance.CatRes.Lrc = (byte)Util.Make_Crc_Array(Resp, (int)Util.LenH(ref Resp));
            cntr = Util.ByteArrarySumByteArrary(ref Resp, cntr, ComMod.Instance.CatRes.Lrc);

            return Resp;
        }

        /// <summary>
        /// Uses the same offsets as Parsing_Unit. The payload is copied only when Data_Size is
        /// positive, but the LRC check still runs, so Data_Size '0000' reads the LRC at offset 331.
        /// </summary>
        private void Parsing_CT(byte[] rBuff)
        {
            ComMod.Instance.CatReq.Header_ID = rBuff[0];
            Array.Copy(rBuff, 1, ComMod.Instance.CatReq.Command_ID, 0, 2);
            Array.Copy(rBuff, 3, ComMod.Instance.CatReq.Spec_Size, 0, 4);
            Array.Copy(rBuff, 7, ComMod.Instance.CatReq.Tran_ID, 0, 2);
            Array.Copy(rBuff, 9, ComMod.Instance.CatReq.AddressNO1, 0, 15);
            Array.Copy(rBuff, 24, ComMod.Instance.CatReq.AddressNO2, 0, 6);
            ComMod.Instance.CatReq.UIMode = rBuff[30];
            Array.Copy(rBuff, 31, ComMod.Instance.CatReq.TimeOut, 0, 2);
            ComMod.Instance.CatReq.SignYN = rBuff[33];
            Array.Copy(rBuff, 34, ComMod.Instance.CatReq.SignFileName, 0, 120);
            Array.Copy(rBuff, 154, ComMod.Instance.CatReq.GroupCode, 0, 10);
            Array.Copy(rBuff, 164, ComMod.Instance.CatReq.TitleMsg, 0, 80);
            Array.Copy(rBuff, 244, ComMod.Instance.CatReq.SubTitleMsg, 0, 80);
            ComMod.Instance.CatReq.TwoTrackYN = rBuff[324];
            Array.Copy(rBuff, 325, ComMod.Instance.CatReq.SubTran_ID, 0, 2);
            Array.Copy(rBuff, 327, ComMod.Instance.CatReq.Data_Size, 0, 4);

            int declaredSize = Util.Val(ref ComMod.Instance.CatReq.Data_Size);
            if (0 < Util.Val(ComMod.Instance.CatReq.Data_Size))
            {
                Array.Copy(rBuff, 331, ComMod.Instance.CatReq.data, 0, BoundedLength(rBuff, 331, ComMod.Instance.CatReq.data, declaredSize));
            }
            int lrcIndex = 331 + declaredSize;
            if (lrcIndex >= 0 && lrcIndex < rBuff.Length)
            {
                ComMod.Instance.CatReq.Lrc = rBuff[lrcIndex];
            }
        }

        /// <summary>
        /// Builds the CT reply, saves it as LastTradeData type 2 keyed by CatReq.Tran_ID, and sends
        /// it as text decoded from the whole 4096-byte buffer.
        /// </summary>
        private void CT_Process(Socket handler, string ReqType)
        {
            byte[] bytBuffer = new byte[1];

            var Resp = Make_Cat(ReqType);

            LastTradeData.type = 2;
            LastTradeData.tranCode = Util.BytAry2Str(ComMod.Instance.CatReq.Tran_ID);
            LastTradeData.spec = Resp;
            LastTradeData.SaveTradeData();

            m_NetManager.Send(handler, Util.BytAry2Str(Resp));
            Resp.Initialize();
            ComMod.Instance.Clear_Buff();
        }

        /// <summary>
        /// The three strings are concatenated in order into the data field. The reply is STX, 'ST',
        /// '0007', the flags and then an LRC over all the preceding characters: for flags 'YYY'
        /// that is STX ST 0007 YYY plus one LRC byte.
        /// </summary>
        private string Make_Status(string MultiSts, string SignSts, string PrtSts)
		{
			string sRes = "";

			ComMod.Instance.CommRes.Header_ID = Util.STX;
			ComMod.Instance.CommRes.Command_ID = Util.Str2BytAry("ST");
			ComMod.Instance.CommRes.Data_Size =Util.Str2BytAry( string.Format("{0:D4}", 7));
			
			ComMod.Instance.CommRes.data = Util.Str2BytAry(Util.StringFormat("{0}{1}{2}", MultiSts, SignSts, PrtSts));

			sRes = Util.StringFormat("{0}{1}{2}{3}", Util.BytAry2Str(ComMod.Instance.CommRes.Header_ID), Util.BytAry2Str(ComMod.Instance.CommRes.Command_ID), Util.BytAry2Str(ComMod.Instance.CommRes.Data_Size), Util.BytAry2Str(ComMod.Instance.CommRes.data));
			ComMod.Instance.CommRes.Lrc = (byte)Util.Make_Crc_Array(Util.Str2BytAry(sRes), (int)Util.LenH(ref sRes));

			sRes = Util.StringFormat("{0}{1}", sRes, Util.BytAry2Str(ComMod.Instance.CommRes.Lrc));
			return sRes;
		}
		/// <summary>
		/// The command is the two characters at offsets 1-2, right after the header byte.
		/// </summary>
		private string Get_CommandID(string rBuff)
		{
			string tempReqType = "";
            Util.MidH(ref rBuff, out tempReqType, 1, 2);
            return tempReqType;
        }
        /// <summary>
        /// Decodes the whole buffer to text first, so the string overload's offsets apply
        /// unchanged.
        /// </summary>
        private string Get_CommandID(byte[] rBuff)
        {
            return Get_CommandID(Util.BytAry2Str(rBuff));
        }

		#endregion

		#region Callback
		/// <summary>
		/// Asks WMI for processes whose name equals pName and returns true on any match.
		/// Backslashes and single quotes are escaped for the WQL literal, so a'b.exe is sent as
		/// a\'b.exe, and a null name is treated as empty. A ManagementException is shown in a
		/// message box and the method returns false.
		/// </summary>
		public bool findProc(string pName)
        {
            bool ret = false;

            System.Management.ManagementObjectSearcher win32Objects = null;
            string safeName = (pName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            string query = string.Format("select * from win32_process where name='{0}'", safeName);

            try
            {
                win32Objects = new System.Management.ManagementObjectSearcher(@"root\CIMV2", query);

                foreach (System.Management.ManagementBaseObject mo in win32Objects.Get())
                {
                    ret = true;
                }
            }
            catch (System.Management.ManagementException e)
            {
                MessageBox.Show(Util.StringFormat("{0}{1}", "An error occurred while querying for WMI data: ", e.Message));
            }
            finally
            {
                win32Objects.Dispose();
                win32Objects = null;
            }

            return ret;
        }

        /// <summary>
        /// Startup sequence, where each step relies on the earlier ones: single-instance and
        /// environment checks, settings load, terminal number, reader port and initialisation,
        /// optional helper launch, then the socket listener. The exit item stays disabled until the
        /// end, so it cannot be used from the tray during startup.
        /// </summary>
        private void DravezaAgent_Load(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}{2}", "==================", Util.GetVarsionString(), "=================="), readLogType.STAT);

            ComMod.Instance.gReaderSts = 0;

            this.ToolStripMenuItemPopExit.Enabled = false;

            // A running instance ends startup before any settings or socket work is done.
            if (Util.isProcess(Application.ProductName))
            {
                VanMod.call_agent_log_print_rtn("Form_Load 이미 작동 중 입니다.!", readLogType.FAIL);

                MessageBox.Show("이미 작동 중 입니다.!" + "\n" + "재시도 할 경우 기존 프로그램 종료 바랍니다!", "Critical", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Close();
                return;
            }

            // Missing administrator rights and a non-zero checksum result only produce warnings;
            // startup continues after both.
            if (!Util.IsAdministrator())
            {
                VanMod.call_agent_log_print_rtn("관리자 권한 누락된 실행!", readLogType.FAIL);

                MessageBox.Show("해당 프로그램의 작업은 관리자 이상의 권한을 요구합니다." + Environment.NewLine + "관리자 모드로 실행하여 주시기 바랍니다.", "경고", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            int retSum = Util.VerifyCheckSum();
            if (!retSum.Equals(0))
            {
                VanMod.call_agent_log_print_rtn("Form_Load S/W 무결성에 문제가 발생 하였습니다.!", readLogType.FAIL);

                MessageBox.Show("S/W 무결성에 문제가 발생 하였습니다.!" + "\n" + "프로그램 점검 바랍니다.." + ""
                                , String.Format("{0}{1}{2}", "DRAVEZA-NAGT ", "Ver ", Util.GetVarsionString()), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            ComMod.Instance.cls_ReaderInfo(" ");

            ComMod.Instance.Load_Ini(); // 20191104 nice표준

            ComMod.Instance.Clear_Buff();

            // With no terminal number the commerce page opens and the settings are reloaded; if
            // the number is still blank, the form closes. Make_Trade falls back to this number
            // whenever a request has no Cat ID.
            if (ComMod.Instance.gTerminalNo.Trim().Equals(string.Empty))
            {
                var frmTotal = new frmTotalSet();
                frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_COMMER_SET);
                ComMod.Instance.Load_Ini();
                frmTotal.Dispose();
            }

            if (ComMod.Instance.gTerminalNo.Trim().Equals(string.Empty))
            {
                MessageBox.Show("가맹점 다운로드 요망");
                Close();
                return;
            }

            InterfaceChanged();

            // An empty or non-positive port opens the device page; the port value is then tested
            // again below.
            if (ComMod.Instance.gReaderPort.Equals("") || 0 >= Util.Val(ref ComMod.Instance.gReaderPort))
            {
                var frmTotal = new frmTotalSet();
                frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_DEVICE_SET);
                frmTotal.Dispose();
            }

            // With a valid port and gInitCheck other than '0', the CK service runs through frmMSg
            // and gReaderSts is evaluated right after. Without a usable port the status is set to
            // -3.
            if (0 < Util.Val(ref ComMod.Instance.gReaderPort))
            {
                if (!(ComMod.Instance.gInitCheck.Equals("0")))
                {
                    ComMod.Instance.gReaderComm = "CK"; //20191104 NICE표준
                    label_VersionNum.Text = Util.GetVarsionString();

                    var frmMSG = new frmMSg();
                    frmMSG.ShowDialog();
                    frmMSG.Dispose();
                }
            }
            else
            {
                ComMod.Instance.gReaderSts = -3;//Com port 오류!
            }

            // Status -1 gets the reader connection message and any other non-zero status gets the
            // settings message; both then open the device page. A zero status runs the KD service
            // when gInitCheck allows.
            if (!ComMod.Instance.gReaderSts.Equals(0))// Error ? alert_popup   + 안심단말기,컴포트확인 20180103
            {
                int errorCode = ComMod.Instance.gReaderSts;

                if (errorCode == -1)
                {
                    MessageBox.Show("리더기 연결 확인요망");
                }
                else
                {
                    MessageBox.Show("Agent 설정 확인 요망");
                }

                var frmTotal = new frmTotalSet();
                frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_DEVICE_SET);
                frmTotal.Dispose();
            }
            else
            {
                if (!(ComMod.Instance.gInitCheck.Equals("0")))
                {
                    ComMod.Instance.gReaderComm = "KD"; //20191104 NICE표준
                    label_VersionNum.Text = Util.GetVarsionString();

                    var frmMSG = new frmMSg();
                    frmMSG.ShowDialog();
                    frmMSG.Dispose();
                }
            }
            // Auto start works only outside test mode. The helper executable next to this assembly
            // is started only when findProc finds no process with that name.
            if (ComMod.Instance.gAutoStart.Equals("1") && ComMod.Instance.TestMode.Equals(false))
            {
                VanMod.call_agent_log_print_rtn("CallTMS automatically", readLogType.STAT);
                var targetPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DRAVEZA-NAGTM.exe");
                if (!findProc("DRAVEZA-NAGTM.exe"))
                {
                    ProcessStartInfo LaunchApp = new ProcessStartInfo();
                    LaunchApp.FileName = targetPath;
                    LaunchApp.UseShellExecute = false;
                    LaunchApp.Verb = "runas";
                    var resProcess = Process.Start(LaunchApp);

                    var res = resProcess.Handle;
                }
            }

            ComMod.Instance.Clear_Buff();

            // The listener starts only after reader initialisation; a non-zero result closes the
            // form.
            if (Init_socket() != 0)
            {
                MessageBox.Show("DravezaAgent Socket Listen 실패");
                Close();
                return;
            }

            // Settings are checked once more with an exact empty comparison, which differs from
            // the trimmed check used above.
            if (ComMod.Instance.gTerminalNo.Equals("") || ComMod.Instance.gReaderPort.Equals(""))
            {
                var frmTotal = new frmTotalSet();
                frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_DEVICE_SET);
                frmTotal.Dispose();
            }

            // Startup ends minimised and transparent, leaving only the tray icon visible.
            WindowState = FormWindowState.Minimized; //*** 20180103 후면트레이
            Opacity = 0;// 20190626

            this.ToolStripMenuItemPopExit.Enabled = true;

            if (ComMod.Instance.TMSAutoStart)
            {
                Util.CallTMS(false);
            }
        }

        /// <summary>
        /// Every activation hides the form again and reapplies menu visibility. The payment item is
        /// visible only when gCertificationTest is 'Y', the monitoring item is hidden in both
        /// modes, and the update item is hidden in certification test mode.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Util.SetFormColor(this);
            this.WindowState = FormWindowState.Minimized; //*** 20180103 후면트레이
            this.Opacity = 0;// 20190626
            if (!ComMod.Instance.gCertificationTest.Equals("Y"))
            {
                this.toolStripMenuItemPayment.Visible = false;
                this.toolStripMenuItemPayment.Enabled = false;
                this.toolStripMenuItemShow.Visible = false;
                this.toolStripMenuItemShow.Enabled = false;
            }
            else
			{
                this.toolStripMenuItemPayment.Visible = true;
                this.toolStripMenuItemPayment.Enabled = true;
                this.toolStripMenuItemShow.Visible = false;//20190523 실서버 보여주지 않음
                this.toolStripMenuItemShow.Enabled = false;//20190523 실서버 보여주지 않음
                this.tMS실행ToolStripMenuItem.Visible = false;
                this.tMS실행ToolStripMenuItem.Enabled = false; //20190523 실서버 보여주지 않음
            }
            base.OnActivated(e);
        }

		/// <summary>
		/// Downloads store settings for the terminal into a 4096-byte buffer and splits it by key
		/// into an MVI info part and per-provider sections. The sections are stored only when the
		/// info part is non-empty, and a first character of 'M' also calls ini_Mvi_Save with the
		/// agency code plus a space.
		/// </summary>
		private void MultiVan_CommerDown()
		{
			string sRes = "";
			string res = "";
			string draveza_res = "";
			string nice_res = "";
			string kicc_res = "";
			string daou_res = "";
			string ksnet_res = "";
			string smartro_res = "";
            string kocesRes = "";
            string kovanRes = "";
			byte[] bytBuffer = new byte[4096];
			string tmpstr = "";

            VanMod.call_agent_log_print_rtn("MultiVan_CommerDown", readLogType.STAT);
			ComMod.Instance.CommerInfo_Load(ComMod.Instance.gTerminalNo);

			// The agent's version string is sent with the download request.
			sRes = Util.GetVarsionString();

			VanMod.Mvi_Agent_Download(ComMod.Instance.SERVER_IP_MVI_POSDOWN, ComMod.Instance.SERVER_PORT_MVI_POSDOWN, ComMod.commerInfo.CommNo.Trim(),
				ComMod.commerInfo.SerialNo.Trim(), ComMod.commerInfo.TermPass.Trim(), "02", sRes,
				Util.StringFormat("{0}{1}", ComMod.commerInfo.AgencyCode, " "), ref bytBuffer);

			res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_MVIINFO).Trim();
			draveza_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_DRAVEZA);
			nice_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_NICE);
			kicc_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_KICC);
			daou_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_DAOU);
			ksnet_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_KSNET);
			smartro_res = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_SMARTRO);
			kocesRes = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_KOCES);
			kovanRes = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_KOVAN);
			if (!string.IsNullOrEmpty(res))
			{
				Util.MidH(ref res, out tmpstr, 0, 1);
				Util.SetMviVanInfo(ref ComMod.Instance.MviDravezaInfo, ref draveza_res);
				Util.SetMviVanInfo(ref ComMod.Instance.MviNiceInfo, ref nice_res);
				Util.SetMviVanInfo(ref ComMod.Instance.MviKiccInfo, ref kicc_res);
				Util.SetMviVanInfo(ref ComMod.Instance.MviDaouInfo, ref daou_res);
				Util.SetMviVanInfo(ref ComMod.Instance.MviKsnetInfo, ref ksnet_res);
				Util.SetMviVanInfo(ref ComMod.Instance.MviSmartroInfo, ref smartro_res);
                Util.SetMviVanInfo(ref ComMod.Instance.MviKOCESInfo, ref kocesRes);
                Util.SetMviVanInfo(ref ComMod.Instance.MviKOVANInfo, ref kovanRes);
                VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}", "MVI Gubun : ", tmpstr), readLogType.STAT);

				if (tmpstr.Equals("M"))
				{
					ComMod.Instance.ini_Mvi_Save(Util.StringFormat("{0}{1}", ComMod.commerInfo.AgencyCode, " "));
				}
		   }
		}
		#endregion

		#region Toolstrip Events

		/// <summary>
		/// Syncs the MVI menu item with gMviYn. When MVI is on, certification test mode is off and
		/// auto download is 'Y', it also fetches store settings from the server during startup.
		/// </summary>
		private void InterfaceChanged()
		{

			if (ComMod.Instance.gMviYn.Equals("Y"))
			{
				toolStripMenuItemMVIInfo.Visible = true;

				ComMod.Instance.Load_Ini_MviServer();

				if (!ComMod.Instance.gCertificationTest.Equals("Y") && ComMod.Instance.gMviAutoInfoDownYN.Equals("Y"))
				{
				    //20191104 NICE표준
					MultiVan_CommerDown();
				}
			}
            else
			{
				toolStripMenuItemMVIInfo.Visible = false;
			}
		}

        /// <summary>
        /// IsAlreadyShown stops a second settings window from opening from the tray while one is
        /// already up; the other settings items use the same guard.
        /// </summary>
        private void ToolStripMenuItemDeviceSet_Click(object sender, EventArgs e)
		{
			if (!frmTotalSet.IsAlreadyShown())
			{
			    var frmTotal = new frmTotalSet();
			    frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_DEVICE_SET);
			    frmTotal.Dispose();
			}
		}

        private void ToolStripMenuItemSetUI_Click(object sender, EventArgs e)
		{
			if (!frmTotalSet.IsAlreadyShown())
			{
			    var frmTotal = new frmTotalSet();
			    frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_ETC_SET);
			    frmTotal.Dispose();
			}
		}

        /// <summary>
        /// OnActivated hides this menu item in both modes, so the handler is reached only if the
        /// item is made visible elsewhere.
        /// </summary>
        private void toolStripMenuItemShow_Click(object sender, EventArgs e)
        {
            Show();
        }

        /// <summary>
        /// Opens frmPayment modally. The menu item is visible only in certification test mode.
        /// </summary>
        private void toolStripMenuItemPayment_Click(object sender, EventArgs e)
        {
			//20191104 NICE표준
            var frmPay = new frmPayment();
            frmPay.ShowDialog();
            frmPay.Dispose();
        }

        /// <summary>
        /// Settings are reloaded before the dialog is disposed, so new commerce values take effect
        /// at once.
        /// </summary>
        private void ToolStripMenuItemCommerSet_Click(object sender, EventArgs e)
		{
			if (!frmTotalSet.IsAlreadyShown())
			{
			    var frmTotal = new frmTotalSet();
			    frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_COMMER_SET);
				ComMod.Instance.Load_Ini();
			    frmTotal.Dispose();
			}
		}

        /// <summary>
        /// After confirmation the helper executable is killed as well, and Close then triggers the
        /// OnClosed cleanup.
        /// </summary>
        private void ToolStripMenuItemPopExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Util.StringFormat("{0}{1}{2}", "종료 하시겠습니까?", System.Environment.NewLine, "종료 시 결제가 되지 않습니다."), "DRAVEZA-NAGT", MessageBoxButtons.OKCancel).Equals(DialogResult.OK))
            {
                VanMod.call_agent_log_print_rtn("mPopExit_Click", readLogType.STAT);

                Util.KillProcess("DRAVEZA-NAGTM.exe");
                this.Close();
            }
        }

        /// <summary>
        /// Shutdown cleanup: hides the tray icon, disposes the log queue, ends the keyboard hook
        /// when gHookYN is '1', disposes the listener, detaches both parsing delegates and then
        /// marks IsClosed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The tray icon is hidden explicitly so that it does not linger in the notification
            // area after exit.
            notifyIcon1.Visible = false;
            LogWriteQueueManager.Instance.Dispose();

            VanMod.call_agent_log_print_rtn("OnClosed", readLogType.STAT);
            try
            {
                if(ComMod.Instance.gHookYN.Equals("1"))
                {
                    Hook.Instance.HookEnd();
                }
            }
            catch (Win32Exception ex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("HookEnd occurred error : {0}", ex.Message.ToString()), "ECEP");
            }

            // m_NetManager is still null when startup closed the form before Init_socket ran.
            if (this.m_NetManager != null)
            {
                m_NetManager.Dispose();
            }

            if (this.parsingDele != null)
            {
				parsingDele -= new ParsingDelegate(Data_Parsing);
            }
            if (this.parsingByteDele != null)
            {
                parsingByteDele -= new ParsingDelegate(Data_Parsing_Byte);
            }
            this.parsingDele = null;
            this.parsingByteDele = null;

            IsClosed = true;
            base.OnClosed(e);

        }
		#endregion

		#region menu
		/// <summary>
		/// Opens the MVI settings window unless one is already shown.
		/// </summary>
		private void toolStripMenuItemMVIInfo_Click(object sender, EventArgs e)
        {
            if (!frmMVIInfo.IsAlreadyShown())
            {
                var frmMVI = new frmMVIInfo();
                frmMVI.ShowDialog();
                frmMVI.Dispose();
            }
        }

        private void ToolStripMenuItemAbout_Click(object sender, EventArgs e)
		{
			if (!About.IsAlreadyShown())
			{
				var frm = new About();
				frm.ShowDialog();
				frm.Dispose();
			}
		}

        /// <summary>
        /// Restores the window state and brings it to the foreground through
        /// TrayConst.SetForegroundWindow.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			//프로그램 보여주기
			this.WindowState = FormWindowState.Normal;
			TrayConst.SetForegroundWindow(this.Handle);
		}
        #endregion

        /// <summary>
        /// Keeps a minimised window transparent, however it was minimised.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (this.WindowState.Equals(FormWindowState.Minimized))
            {
                this.WindowState = FormWindowState.Minimized; //*** 20180103 후면트레이
                this.Opacity = 0;// 20190626
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Picks the blocking Invoke pair or the BeginInvoke-and-poll pair according to
        /// SocketAsync, then starts NetMod with them. The result is logged by its
        /// NETMOD_RESULT_CODE name, and DravezaAgent_Load treats only 0 as success.
        /// </summary>
        private int Init_socket()
        {
            int m_nRetRst = 0;

            m_NetManager = new NetMod();

			if (ComMod.Instance.SocketAsync)
			{
				m_nRetRst = m_NetManager.Init(RequestStringParsing, RequestByteParsing);
			}
			else
			{
				m_nRetRst = m_NetManager.Init(RequestStringParsing_Sync, RequestByteParsing_Sync);
			}

			VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}", Enum.GetName(typeof(NetMod.NETMOD_RESULT_CODE), m_nRetRst)), readLogType.STAT);

			return m_nRetRst;
		}

        /// <summary>
        /// Static handler for an ESC key seen by the hook. It acts only while gReaderComm holds a
        /// two-character code. ESC goes to exactly one open dialog, tried in the fixed order DCC,
        /// sign, PIN, message, cash ID, unit, where a non-zero chkVisible handle marks the dialog
        /// as open.
        /// </summary>
        public static void PosEndEvent()
        {
            VanMod.call_agent_log_print_rtn("Hook class has detacted ESC key input", readLogType.STAT);
            if (ComMod.Instance.gReaderComm.Length.Equals(2))
            {
                if (IntPtr.Zero != frmDCC.chkVisible) Hook.SendESC(frmDCC.chkVisible);
                else if (IntPtr.Zero != frmSign.chkVisible) Hook.SendESC(frmSign.chkVisible);
                else if (IntPtr.Zero != frmPin.chkVisible) Hook.SendESC(frmPin.chkVisible);
                else if (IntPtr.Zero != frmMSg.chkVisible) Hook.SendESC(frmMSg.chkVisible);
                else if (IntPtr.Zero != frmCashId.chkVisible) Hook.SendESC(frmCashId.chkVisible);
                else if (IntPtr.Zero != frmUnit.chkVisible) Hook.SendESC(frmUnit.chkVisible);
            }

        }

        /// <summary>
        /// After confirmation it starts the update through Util.CallTMS, and only when that call
        /// returns true does it log and kill the helper executable.
        /// </summary>
        private void tMS실행ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Util.StringFormat("업데이트를 실행하시겠습니까?{0}업데이트 실행 시, 원활한 기능 수행을 위해 DRAVEZA-NAGT는 종료되며{1}종료 시 결제가 되지 않습니다."
                                                        , Environment.NewLine, Environment.NewLine), "DRAVEZA-NAGT", MessageBoxButtons.OKCancel).Equals(DialogResult.OK))
            {
                if (Util.CallTMS(false))
                {
                    VanMod.call_agent_log_print_rtn("TMS Call", readLogType.STAT);

                    Util.KillProcess("DRAVEZA-NAGTM.exe");
                }
            }
        }

		/// <summary>
		/// Opens the commerce settings page, then refreshes the MVI menu item and, when gMviYn is
		/// 'Y', reloads the MVI server settings. Load_Ini is not called on this path.
		/// </summary>
		private void 옵션설정ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!frmTotalSet.IsAlreadyShown())
			{
				var frmTotal = new frmTotalSet();
				frmTotal.ShowDialog(frmTotalSet.OptionViewType.OVT_COMMER_SET);
				frmTotal.Dispose();	

				if (ComMod.Instance.gMviYn.Equals("Y"))
				{
					toolStripMenuItemMVIInfo.Visible = true;
					ComMod.Instance.Load_Ini_MviServer();
				}
				else
				{
					toolStripMenuItemMVIInfo.Visible = false;

				}
			}
		}

		/// <summary>
		/// KeyPreview is on, so this handler sees Alt+F4 before the child controls do.
		/// </summary>
		private void DravezaAgent_KeyDown(object sender, KeyEventArgs e)
		{
			// Alt + F4 차단.
			if (e.Alt && e.KeyCode == Keys.F4)
			{
				e.Handled = true;
			}
		}

        /// <summary>
        /// Besides disposing the components, it detaches every handler wired in InitializeComponent
        /// and ends the hook when gHookYN is '1'. The same HookEnd step also runs in OnClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                button_Back.Click -= new EventHandler(button_Back_Click);
                buttonManualSend.Click -= new EventHandler(buttonManualSend_Click);
                notifyIcon1.MouseDoubleClick -= new MouseEventHandler(notifyIcon1_MouseDoubleClick);
                toolStripMenuItemPayment.Click -= new EventHandler(toolStripMenuItemPayment_Click);
                toolStripMenuItemShow.Click -= new EventHandler(toolStripMenuItemShow_Click);
                ToolStripMenuItemCommerSet.Click -= new EventHandler(ToolStripMenuItemCommerSet_Click);
                ToolStripMenuItemDeviceSet.Click -= new EventHandler(ToolStripMenuItemDeviceSet_Click);
                ToolStripMenuItemSetUI.Click -= new EventHandler(ToolStripMenuItemSetUI_Click);
                옵션설정ToolStripMenuItem.Click -= new EventHandler(옵션설정ToolStripMenuItem_Click);
                toolStripMenuItemMVIInfo.Click -= new EventHandler(toolStripMenuItemMVIInfo_Click);
                ToolStripMenuItemAbout.Click -= new EventHandler(ToolStripMenuItemAbout_Click);
                tMS실행ToolStripMenuItem.Click -= new EventHandler(tMS실행ToolStripMenuItem_Click);
                ToolStripMenuItemPopExit.Click -= new EventHandler(ToolStripMenuItemPopExit_Click);

                Load -= new EventHandler(DravezaAgent_Load);
                KeyDown -= new KeyEventHandler(DravezaAgent_KeyDown);
            }

            try
            {
                if (ComMod.Instance.gHookYN.Equals("1"))
                {
                    Hook.Instance.HookEnd();
                }
            }
            catch (Win32Exception ex)
            {
				VanMod.call_agent_log_print_rtn(String.Format("HookEnd occurred error : {0}", ex.Message.ToString()), readLogType.STAT);
			}
            base.Dispose(disposing);
        }
    }
}
