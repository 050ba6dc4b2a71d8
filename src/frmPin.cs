/*
 * Shows the amount and prompt, and on Shown asks the pin OCX control for a PIN block on port
 * m_PortNo, then starts a one-second timer. The caller fills the public m_ fields before showing
 * the form and reads m_PinChk and m_PinBlock after it closes. The OCX events, the cancel button,
 * the Esc key and the timer each end the form by setting m_PinChk and calling Close. OnClosed then
 * stops the timer, clears the static chkVisible and detaches the OCX handlers.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// PIN-entry window. Asks the pad on m_PortNo for the PIN block of m_CardNo and m_TranAmt under m_WorkingKey.
    /// The result is left in m_PinChk: 1 with the block in m_PinBlock, -1 on cancel (ESC, the pad's cancel key) or
    /// timeout, 0 on a pad error.
    /// </summary>
    public class frmPin : Form
    {
        public int m_PortNo;
        public long m_PortSpeed;
        public string m_TranAmt;
        public string m_CardNo;
        public string m_PinVanKeyYN;
        /// <summary>"0" card PIN, "1" point password.</summary>
        public string m_PasswordType;
        public string m_WorkingKey;
        /// <summary>"0" any length the pad accepts, otherwise the exact number of digits.</summary>
        public string m_PasswordLength;
        public int m_PinChk;
        public string m_PinBlock = "";
        /// <summary>
        /// Timeout in seconds, counted in ticks of the 1000 ms timer. A value of 0 is replaced with
        /// 60 on Shown.
        /// </summary>
        public int gDelayTime;

        /// <summary>
        /// Set as soon as the form starts ending by cancel or pad error. buttonESC_Click checks it.
        /// </summary>
        private bool bExitFlag = false;
        /// <summary>
        /// Seconds elapsed since the PIN request, reset to 0 on Shown.
        /// </summary>
        private int gDelayCnt;
        /// <summary>Holds this form's handle while it is open, IntPtr.Zero when closed (PosEndEvent sends ESC to it).</summary>
        public static IntPtr chkVisible = IntPtr.Zero;
        private System.ComponentModel.IContainer components;
        private Label label_Title;
        private Label label_VersionNum;
        private Label labelWaitMsg;
        private AxDravezaSignOcxLib.AxDravezaPinOcx DravezaPinOcx1;
        private Button buttonESC;
        private Timer tmDisp;

        public frmPin()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnLoad()", "STAT");
            // Reading Handle creates the window handle if there is none yet. chkVisible stays
            // non-zero from here until OnClosed.
            chkVisible = this.Handle;
            label_VersionNum.Text = Util.GetVarsionString();
            // Example: m_PasswordType "1" prompts for the point password. Any other value, null
            // included, prompts for the PIN.
            labelWaitMsg.Text = string.Format("결제금액:  {0} 원{1}{2} 입력하여 주십시오.", Util.GetTranString(m_TranAmt), Environment.NewLine,
                "1".Equals(m_PasswordType) ? "포인트 비밀번호를" : "비밀번호를");
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        private void frmPin_Shown(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn(string.Format("OnReady() COM{0} {1}bps VanKeyYN[{2}] Type[{3}]", m_PortNo, m_PortSpeed, m_PinVanKeyYN, m_PasswordType), "STAT");
            // The request goes out before the timer starts, so the timeout counts from the
            // request. Util.Val turns m_PasswordLength into the digit count passed to the pad.
            DravezaPinOcx1.DravezaPinRequest((short)m_PortNo, Util.GetTranString(m_TranAmt), m_CardNo, m_WorkingKey, Util.Val(m_PasswordLength));

            // With gDelayTime 0 the first tick would already satisfy ++gDelayCnt >= gDelayTime (1
            // >= 0) and cancel at once, so 60 seconds is used instead.
            if (gDelayTime == 0)
                gDelayTime = 60;
            gDelayCnt = 0;
            tmDisp.Enabled = true;
        }

        private void DravezaPinOcx1_OnPinEnd(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaPinOcx1_OnPinEnd", "STAT");
            m_PinBlock = DravezaPinOcx1.outPinBlock;
            m_PinChk = 1;
            Close();
        }

        private void DravezaPinOcx1_OnPinCancel(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaPinOcx1_OnPinCancel", "STAT");
            m_PinChk = -1;
            Close();
        }

        private void DravezaPinOcx1_OnPadError(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaPinOcx1_OnPadError", "FAIL");
            // The message stays about a second; bExitFlag keeps ESC and the timer from changing the result meanwhile.
            bExitFlag = true;
            m_PinChk = 0;
            labelWaitMsg.Text = string.Format("PIN패드 오류. 포트[COM{0}]", m_PortNo);
            Util.Sleep(1000, true);
            Close();
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // Runs once, from the button, the Esc key (also as sent by PosEndEvent) or the timeout.
            if (!bExitFlag)
            {
                VanMod.call_agent_log_print_rtn("ESC", "STAT");
                bExitFlag = true;
                // Handlers are detached before DravezaPinCancel, so an end or cancel event raised
                // by the control cannot overwrite the -1 set here.
                DisconnectOcxEvent();
                DravezaPinOcx1.DravezaPinCancel();
                m_PinChk = -1;
                Close();
            }
        }

        private void DisconnectOcxEvent()
        {
            DravezaPinOcx1.OnPinEnd -= new EventHandler(DravezaPinOcx1_OnPinEnd);
            DravezaPinOcx1.OnPinCancel -= new EventHandler(DravezaPinOcx1_OnPinCancel);
            DravezaPinOcx1.OnPadError -= new EventHandler(DravezaPinOcx1_OnPadError);
        }

        private void tmDisp_Tick(object sender, EventArgs e)
        {
            // OnClosed zeroes chkVisible, so a tick arriving after close only stops the timer.
            if (IntPtr.Zero == chkVisible)
            {
                tmDisp.Enabled = false;
                return;
            }
            // Example: with gDelayTime 60, the 60th tick, about 60 s after Shown, takes the cancel
            // path and m_PinChk becomes -1.
            if (++gDelayCnt >= gDelayTime)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                buttonESC_Click(this, e);
            }
        }

        private void frmPin_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 is swallowed; Esc cancels like the button.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape && buttonESC.Visible)
            {
                e.Handled = true;
                buttonESC_Click(this, e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnClosed", "STAT");
            // Runs on every close path. DisconnectOcxEvent may run a second time after
            // buttonESC_Click, and removing a handler that is no longer attached does nothing.
            tmDisp.Enabled = false;
            chkVisible = IntPtr.Zero;
            DisconnectOcxEvent();
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // The working key and card number references are dropped only when components
                // exist and disposing is true.
                m_WorkingKey = null;
                m_CardNo = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Font fontBold = new Font("나눔고딕", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129)));
            this.label_Title = new Label { AutoSize = true, BackColor = Color.Transparent, Font = fontBold, ForeColor = Color.White, Location = new Point(10, 9), Text = "비밀번호 입력" };
            this.label_VersionNum = new Label { AutoSize = true, BackColor = Color.Transparent, Font = new Font("나눔고딕", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129))), ForeColor = Color.WhiteSmoke, Location = new Point(288, 11), Text = "Ver 0.00" };
            this.labelWaitMsg = new Label { BackColor = Color.FromArgb(222, 235, 255), Font = fontBold, Location = new Point(2, 37), Padding = new Padding(10, 0, 10, 0), Size = new Size(346, 50), TextAlign = ContentAlignment.MiddleLeft };
            this.DravezaPinOcx1 = new AxDravezaSignOcxLib.AxDravezaPinOcx { BackColor = Color.White, Font = fontBold, Location = new Point(3, 90), Size = new Size(344, 100) };
            this.buttonESC = new Button { Font = fontBold, Location = new Point(118, 194), Size = new Size(114, 40), Text = "취소", UseVisualStyleBackColor = true, TabIndex = 1 };
            this.tmDisp = new Timer(this.components) { Interval = 1000 };
            this.DravezaPinOcx1.OnPinEnd += new EventHandler(this.DravezaPinOcx1_OnPinEnd);
            this.DravezaPinOcx1.OnPinCancel += new EventHandler(this.DravezaPinOcx1_OnPinCancel);
            this.DravezaPinOcx1.OnPadError += new EventHandler(this.DravezaPinOcx1_OnPadError);
            this.buttonESC.Click += new EventHandler(this.buttonESC_Click);
            this.tmDisp.Tick += new EventHandler(this.tmDisp_Tick);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(82, 134, 206);
            this.ClientSize = new Size(350, 237);
            this.Controls.AddRange(new Control[] { this.label_VersionNum, this.label_Title, this.labelWaitMsg, this.DravezaPinOcx1, this.buttonESC });
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "frmPin";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmPin";
            this.TopMost = true;
            this.Shown += new EventHandler(this.frmPin_Shown);
            this.KeyDown += new KeyEventHandler(this.frmPin_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
