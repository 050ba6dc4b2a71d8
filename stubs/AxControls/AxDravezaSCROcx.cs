// Stand-in for the IC card reader ActiveX control (AxDravezaSCROcxLib). No reader is attached here:
// the card "in the reader" is $HOME/DravezaStub/card.txt (line 1: card number; missing or empty = no card;
// optional line 2: a 2-character reader code the IC reads answer instead, e.g. CF to make the chip fail).
// The reader's key (date and serial) is kept in $HOME/DravezaStub/reader-key.txt.
// Reads answer later on the UI thread through OnSCREnd / OnSCRError, as a device does.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AxDravezaSCROcxLib
{
    public class AxDravezaSCROcx : Control, ISupportInitialize
    {
        const string TerminalNo = "DZSR000001";
        const string CertNo = "######DZSRC00001";

        public short inPadPortNo;
        public int inBaudRate;
        public string outSCRData { get; set; } = "";
        public AxHost.State OcxState { get; set; }

        public event EventHandler OnSCREnd;
        public event EventHandler OnSCRError;

        Timer m_timer;

        protected override void Dispose(bool disposing)
        {
            StopRead();
            base.Dispose(disposing);
        }

        public void BeginInit() { }
        public void EndInit() { }

        static string StubDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DravezaStub"); }
        }

        static string[] CardLines()
        {
            string file = Path.Combine(StubDir, "card.txt");
            if (!File.Exists(file)) return new string[0];
            return File.ReadAllLines(file);
        }

        static string CardNo()
        {
            string[] lines = CardLines();
            return lines.Length > 0 ? lines[0].Trim() : "";
        }

        // key date (yyMMdd) and serial; a damaged key file counts as no key
        static string[] KeyState()
        {
            string[] s = File.Exists(KeyFile) ? File.ReadAllText(KeyFile).Trim().Split(' ') : new string[0];
            long serial;
            return s.Length == 2 && s[0].Length == 6 && long.TryParse(s[1], out serial) ? s : new[] { "000000", "0" };
        }

        static string KeyFile { get { return Path.Combine(StubDir, "reader-key.txt"); } }

        static string DIKNo()
        {
            return "DK" + long.Parse(KeyState()[1]).ToString("D14");
        }

        static string KeyInfo()
        {
            return TerminalNo + DIKNo() + KeyState()[0];
        }

        public int SCR_Init()
        {
            if (inPadPortNo <= 0) { outSCRData = ""; return -1; }
            outSCRData = TerminalNo + DIKNo() + CertNo;
            return 0;
        }

        public void SCR_MemClear() { outSCRData = ""; }

        public void SCR_Reset()
        {
            StopRead();
            outSCRData = "";
        }

        public void SCR_Cancel() { StopRead(); }

        // The reader answers after a short while, on the UI thread. A new read, SCR_Cancel or SCR_Reset
        // stops the one pending.
        void Answer(Func<string> read)
        {
            StopRead();
            m_timer = new Timer();
            m_timer.Interval = 300;
            m_timer.Tick += (s, e) =>
            {
                StopRead();
                if (inPadPortNo <= 0)
                {
                    outSCRData = "";
                    if (OnSCRError != null) OnSCRError(this, EventArgs.Empty);
                    return;
                }
                outSCRData = read();
                if (OnSCREnd != null) OnSCREnd(this, EventArgs.Empty);
            };
            m_timer.Start();
        }

        void StopRead()
        {
            if (m_timer != null) { m_timer.Stop(); m_timer.Dispose(); m_timer = null; }
        }

        // kind: PI, PC (IC), PF, PK (MS / key-in); full: whole card number in the card field
        static string Record(string kind, bool full)
        {
            string card = CardNo();
            if (card.Length == 0) return "F2";
            bool ic = kind == "PI" || kind == "PC";
            string field = full || card.Length <= 10 ? card : card.Substring(0, 6) + new string('*', card.Length - 10) + card.Substring(card.Length - 4);
            StringBuilder hex = new StringBuilder();
            foreach (byte b in Encoding.GetEncoding(949).GetBytes(card.PadRight(19).Substring(0, 19))) hex.Append(b.ToString("X2"));

            StringBuilder r = new StringBuilder();
            r.Append(kind).Append('0').Append(kind == "PC" ? 'C' : 'K').Append(TerminalNo).Append(DIKNo());
            r.Append(hex.Length.ToString("D4")).Append(hex).Append('0', 88).Append(KeyState()[0]);
            if (!ic) return r.Append(field.PadRight(19).Substring(0, 19)).Append('0', 15).ToString();

            string aid = card.StartsWith("62") ? "A000000333010102" : "D4100000014010";
            r.Append("001").Append(field.PadRight(19).Substring(0, 19)).Append('0', 177);
            r.Append(aid.Length.ToString("D2")).Append(aid.PadRight(16)).Append('0', 29).Append("0710");
            return r.ToString();
        }

        // IC reads answer the chip's own code when card.txt gives one on line 2
        static string ICRecord(string kind, bool full)
        {
            string[] lines = CardLines();
            if (CardNo().Length > 0 && lines.Length > 1 && lines[1].Trim().Length == 2) return lines[1].Trim();
            return Record(kind, full);
        }

        public void SCR_SafeCardICData() { Answer(() => ICRecord("PI", false)); }
        public void SCR_PointICData() { Answer(() => ICRecord("PI", true)); }
        public void SCR_CashICData_0x85() { Answer(() => Record("PC", false)); }
        public void SCR_SafeCardFallbackData() { Answer(() => Record("PF", false)); }
        public void SCR_PointFallbackData() { Answer(() => Record("PF", true)); }
        public void SCR_SafeCardKeyInData() { Answer(() => Record("PK", false)); }
        public void SCR_Track2Data() { Answer(() => CardNo().Length > 0 ? CardNo() + "=" : "F2"); }
        public void SCR_GiftCardData() { Answer(() => CardNo().Length > 0 ? CardNo() : "F2"); }

        public void SCR_SetEMVData()
        {
            Answer(() =>
            {
                string card = CardNo();
                if (card.Length == 0) return "F2";
                return "TC" + DateTime.Now.ToString("yyMMddHHmmss") + card.Substring(Math.Max(0, card.Length - 4));
            });
        }

        // the self-test fails when the reader's kept key is damaged
        public void SCR_SelfIntegrity() { Answer(() => !File.Exists(KeyFile) || !KeyState()[0].Equals("000000") ? "0" : "1"); }
        public void SCR_GetKeyInformation() { Answer(KeyInfo); }

        public void SCR_KeyDownload()
        {
            Answer(() =>
            {
                Directory.CreateDirectory(StubDir);
                File.WriteAllText(KeyFile, DateTime.Now.ToString("yyMMdd") + " " + (long.Parse(KeyState()[1]) + 1));
                return KeyInfo();
            });
        }

        // car terminal: "2" = a card is in, "0" = ready without a card; InsertCard opens the slot
        public void TTM_StatusCheck() { Answer(() => CardNo().Length > 0 ? "2" : "0"); }
        public void TTM_InsertCheck() { Answer(() => CardNo().Length > 0 ? "2" : "0"); }
        public void TTM_InsertCard() { Answer(() => "0"); }
    }
}
