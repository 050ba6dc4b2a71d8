/*
 * Dialog shown before a DCC approval: formats the foreign amount, rate and markup from TradeReq's
 * DCC fields, then counts down until the customer accepts, declines or cancels. Choose records a
 * single outcome in m_DCCChk and closes; bExitFlag ignores later clicks, keys or ticks. The caller
 * reads m_DCCChk after ShowDialog returns.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// DCC window: before a DCC approval the customer sees the amount in the card's currency, the rate and the markup
    /// the request carries (TradeReq.DataDCC_*, as the rate inquiry answered them) and accepts or declines.
    /// m_DCCChk: 1 accepted (pay in that currency), 0 declined (pay in won), -1 ESC or timeout.
    /// </summary>
    public class frmDCC : Form
    {
        public int m_DCCChk;
        /// <summary>
        /// Countdown in seconds that the caller may set before showing; 0 means 60, and OnClosed
        /// resets it to 0.
        /// </summary>
        public int gDelayTime;

        private bool bExitFlag = false;
        private int gDelayCnt;
        /// <summary>Holds this form's handle while it is open, IntPtr.Zero when closed (PosEndEvent sends ESC to it).</summary>
        public static IntPtr chkVisible = IntPtr.Zero;
        private System.ComponentModel.IContainer components;
        private Label label_Title;
        private Label label_VersionNum;
        private Label labelWaitMsg;
        private Label labelDCC;
        private Label labelTime;
        private Button buttonOK;
        private Button buttonNo;
        private Button buttonESC;
        private Timer tmDisp;

        public frmDCC()
        {
            InitializeComponent();
        }

        /// <summary>Digits with the given count of decimals ('2' and "000000000850" give "8.50").</summary>
        private static string DecimalString(byte[] digits, byte minor)
        {
            string s = Util.BytAry2Str(digits).Trim(' ', '\0').TrimStart('0');
            int n = (minor >= '1' && minor <= '9') ? minor - '0' : 0;
            s = s.PadLeft(n + 1, '0');
            return (n == 0) ? s : s.Insert(s.Length - n, ".");
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnLoad()", "STAT");
            chkVisible = this.Handle;
            label_VersionNum.Text = Util.GetVarsionString();
            // Stays -1 unless a button chooses otherwise, so closing by any other route reads as
            // cancel.
            m_DCCChk = -1;

            ComMod.req_trade r = ComMod.Instance.TradeReq;
            // The currency code without padding is used as the unit in both the amount and the
            // rate line.
            string sCode = Util.BytAry2Str(r.DataDCC_LocalCode).Trim(' ', '\0');
            labelWaitMsg.Text = string.Format("결제금액:  {0} 원{1}{2} {3} 으로 결제하시겠습니까?", Util.GetTranString(Util.BytAry2Str(r.Data02_Amount_08)),
                Environment.NewLine, sCode, DecimalString(r.DataDCC_LocalAmount, r.DataDCC_LocalAmountMinor));
            // the markup's 8 digits carry two decimals ("00000350" is 3.50); its display unit is 0 value, 1 percentage
            labelDCC.Text = string.Format("환율:  1 {0} = {1} 원{2}마크업:  {3}{4}", sCode, DecimalString(r.DataDCC_InvertedRate, r.DataDCC_InvertedRateMinor),
                Environment.NewLine, DecimalString(r.DataDCC_MarkupPercentage, (byte)'2'), r.DataDCC_MarkupPercentageDisplayUnit == '1' ? " %" : "");
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        private void frmDCC_Shown(object sender, EventArgs e)
        {
            // 0 means the caller gave no time.
            if (gDelayTime == 0)
                gDelayTime = 60;
            gDelayCnt = 0;
            labelTime.Text = gDelayTime.ToString();
            tmDisp.Enabled = true;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Choose(1, "DCC 수락");
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            Choose(0, "DCC 거절(원화결제)");
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // From the button, the Esc key (also as sent by PosEndEvent) or the timeout.
            Choose(-1, "ESC");
        }

        /// <summary>
        /// The first call wins: it logs, stores nChk and closes; any later call, e.g. a timeout
        /// tick racing a click, does nothing.
        /// </summary>
        private void Choose(int nChk, string sLog)
        {
            if (!bExitFlag)
            {
                VanMod.call_agent_log_print_rtn(sLog, "STAT");
                bExitFlag = true;
                m_DCCChk = nChk;
                Close();
            }
        }

        private void tmDisp_Tick(object sender, EventArgs e)
        {
            if (IntPtr.Zero == chkVisible)
            {
                tmDisp.Enabled = false;
                return;
            }
            // Pre-increment: with 60 s the first tick shows 59 and the 60th shows 0 and cancels as
            // -1.
            labelTime.Text = (gDelayTime - ++gDelayCnt).ToString();
            if (gDelayCnt >= gDelayTime)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                buttonESC_Click(this, e);
            }
        }

        private void frmDCC_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 is swallowed; Esc cancels like the button.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                buttonESC_Click(this, e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnClosed", "STAT");
            tmDisp.Enabled = false;
            chkVisible = IntPtr.Zero;
            // Reset so a second ShowDialog of the same instance falls back to 60 again.
            gDelayTime = 0;
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 350x191 borderless top-most window with three buttons in a row: accept (1), pay
        /// in won (0) and cancel (-1).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Font fontBold = new Font("나눔고딕", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129)));
            this.label_Title = new Label { AutoSize = true, BackColor = Color.Transparent, Font = fontBold, ForeColor = Color.White, Location = new Point(10, 9), Text = "DCC 결제" };
            this.label_VersionNum = new Label { AutoSize = true, BackColor = Color.Transparent, Font = new Font("나눔고딕", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129))), ForeColor = Color.WhiteSmoke, Location = new Point(288, 11), Text = "Ver 0.00" };
            this.labelWaitMsg = new Label { BackColor = Color.FromArgb(222, 235, 255), Font = fontBold, Location = new Point(2, 37), Padding = new Padding(10, 0, 10, 0), Size = new Size(346, 50), TextAlign = ContentAlignment.MiddleLeft };
            this.labelDCC = new Label { Font = fontBold, ForeColor = Color.White, Location = new Point(12, 92), Size = new Size(270, 50), TextAlign = ContentAlignment.MiddleLeft };
            this.labelTime = new Label { Font = fontBold, ForeColor = Color.White, Location = new Point(290, 92), Size = new Size(50, 26), TextAlign = ContentAlignment.MiddleCenter };
            this.buttonOK = new Button { Font = fontBold, Location = new Point(3, 148), Size = new Size(114, 40), Text = "수락", UseVisualStyleBackColor = true, TabIndex = 0 };
            this.buttonNo = new Button { Font = fontBold, Location = new Point(118, 148), Size = new Size(114, 40), Text = "원화결제", UseVisualStyleBackColor = true, TabIndex = 1 };
            this.buttonESC = new Button { Font = fontBold, Location = new Point(233, 148), Size = new Size(114, 40), Text = "취소", UseVisualStyleBackColor = true, TabIndex = 2 };
            this.tmDisp = new Timer(this.components) { Interval = 1000 };
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonNo.Click += new EventHandler(this.buttonNo_Click);
            this.buttonESC.Click += new EventHandler(this.buttonESC_Click);
            this.tmDisp.Tick += new EventHandler(this.tmDisp_Tick);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(82, 134, 206);
            this.ClientSize = new Size(350, 191);
            this.Controls.AddRange(new Control[] { this.label_VersionNum, this.label_Title, this.labelWaitMsg, this.labelDCC, this.labelTime, this.buttonOK, this.buttonNo, this.buttonESC });
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "frmDCC";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmDCC";
            this.TopMost = true;
            this.Shown += new EventHandler(this.frmDCC_Shown);
            this.KeyDown += new KeyEventHandler(this.frmDCC_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
