/*
 * Runs one device request in a borderless, top-most window. OnLoad copies the request from the
 * shared UnitReq into the m_ fields and stores this form's handle in chkVisible. Shown then either
 * starts a track-2 read on the hidden reader control with a one-second countdown, or goes straight
 * to the signature step. The reader's events, the countdown, Esc, the cancel button and the
 * signature outcome all lead to End_Unit. End_Unit runs only once because of bExitFlag, unhooks
 * the reader events, writes the result into UnitRes through SaveResult and closes the form.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Device-unit window (UT). Shows the request's title and subtitle and does the work it asks within its TimeOut:
    /// a card's track 2 when TwoTrackYN is Y (into the reply data), then a signature into SignFileName when SignYN is
    /// Y. resCode: 0000 done, 88ED cancel or timeout, 77PT no device or a device error, 77xx the reader's code xx.
    /// frmMsgByte does the same for the byte request (CT).
    /// </summary>
    public class frmUnit : Form
    {
        protected string m_Title = "";
        protected string m_SubTitle = "";
        protected string m_SignFileName = "";
        /// <summary>
        /// Seconds allowed for the card read, and again for the signature form; OnLoad replaces 0
        /// or a negative value with 60.
        /// </summary>
        protected int m_TimeOut;
        protected bool m_SignYN;
        protected bool m_TwoTrackYN;
        /// <summary>
        /// Set only by End_Unit, just before SaveResult copies it.
        /// </summary>
        protected string m_ResCode = "";
        /// <summary>
        /// Reader data; it stays "" when only a signature is asked for.
        /// </summary>
        protected string m_ResData = "";

        /// <summary>
        /// Set by the first End_Unit call, so reader events, ticks or Esc presses that come after
        /// it do nothing.
        /// </summary>
        private bool bExitFlag = false;
        /// <summary>
        /// Timer ticks, one per second, since the card read started; reset to 0 before the timer is
        /// enabled.
        /// </summary>
        private int gDelayCnt;
        /// <summary>Holds this form's handle while it is open, IntPtr.Zero when closed (PosEndEvent sends ESC to it).</summary>
        public static IntPtr chkVisible = IntPtr.Zero;
        private System.ComponentModel.IContainer components;
        private Label label_Title;
        private Label label_VersionNum;
        private Label labelWaitMsg;
        private Label labelStr;
        private Label labelTime;
        private Button buttonESC;
        private Timer tmDisp;
        private AxDravezaSCROcxLib.AxDravezaSCROcx DravezaSCROcx1;

        public frmUnit()
        {
            InitializeComponent();
        }

        /// <summary>Reads the request (UnitReq).</summary>
        protected virtual void LoadRequest()
        {
            ComMod.req_Unit r = ComMod.Instance.UnitReq;
            SetRequest(r.TitleMsg, r.SubTitleMsg, r.TimeOut, r.SignYN, r.SignFileName, r.TwoTrackYN);
        }

        /// <summary>Leaves the result in UnitRes for Make_Unit.</summary>
        protected virtual void SaveResult()
        {
            // The request's SubTran_ID is echoed into the reply next to the code and data.
            Util.ByteMemCopy(ComMod.Instance.UnitReq.SubTran_ID, ComMod.Instance.UnitRes.SubTran_ID);
            Util.ByteMemCopy(m_ResCode, ComMod.Instance.UnitRes.resCode);
            Util.ByteMemCopy(m_ResData, ComMod.Instance.UnitRes.data);
        }

        protected void SetRequest(byte[] title, byte[] subTitle, byte[] timeOut, byte signYN, byte[] signFileName, byte twoTrackYN)
        {
            // Spaces and NULs are trimmed at both ends so the padding of the byte fields does not
            // reach the labels or the file name.
            m_Title = Util.BytAry2Str(title).Trim(' ', '\0');
            m_SubTitle = Util.BytAry2Str(subTitle).Trim(' ', '\0');
            m_TimeOut = Util.Val(timeOut);
            // Only an uppercase 'Y' turns a step on; 'y' or any other byte means no.
            m_SignYN = signYN == (byte)'Y';
            m_SignFileName = Util.BytAry2Str(signFileName).Trim(' ', '\0');
            m_TwoTrackYN = twoTrackYN == (byte)'Y';
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnLoad()", "STAT");
            // Set before the request is read; tmDisp_Tick stops once OnClosed has cleared it.
            chkVisible = this.Handle;
            label_VersionNum.Text = Util.GetVarsionString();
            LoadRequest();
            label_Title.Text = m_Title;
            labelWaitMsg.Text = m_SubTitle;
            // The default is applied after LoadRequest, so it also reaches frmSign through
            // gDelayTime.
            if (m_TimeOut <= 0)
                m_TimeOut = 60;
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        private void frmUnit_Shown(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn(string.Format("OnReady() SignYN[{0}] TwoTrackYN[{1}] TimeOut[{2}]", m_SignYN, m_TwoTrackYN, m_TimeOut), "STAT");
            // Runs after OnLoad has filled m_TwoTrackYN and m_TimeOut.
            if (m_TwoTrackYN)
            {
                labelStr.Text = "카드를 읽혀 주십시오.";
                DravezaSCROcx1.inPadPortNo = (short)Util.Val(ref ComMod.Instance.gReaderPort);
                DravezaSCROcx1.inBaudRate = Util.Val(ref ComMod.Instance.gReaderSpeed);
                // The outcome is taken from the OnSCREnd or OnSCRError handler, not from this
                // call.
                DravezaSCROcx1.SCR_Track2Data();
                gDelayCnt = 0;
                // The countdown starts at the full timeout, for example "60".
                labelTime.Text = m_TimeOut.ToString();
                tmDisp.Enabled = true;
            }
            else
            {
                Sign_Request();
            }
        }

        private void DravezaSCROcx1_OnSCREnd(object sender, EventArgs e)
        {
            // Stops the countdown so it cannot cancel the request while the signature step runs.
            tmDisp.Enabled = false;
            string sData = DravezaSCROcx1.outSCRData;
            VanMod.call_agent_log_print_rtn(string.Format("DravezaSCROcx1_OnSCREnd length=[{0}]", sData.Length), "STAT");
            // The data is already held in sData before the reader memory is cleared.
            DravezaSCROcx1.SCR_MemClear();
            // Longer than two characters is track data. Exactly two is the reader's code, so "05"
            // gives "7705". An empty or one-character result gives "77PT".
            if (sData.Length > 2)
            {
                m_ResData = sData;
                Sign_Request();
            }
            else
            {
                End_Unit(sData.Length == 2 ? "77" + sData : "77PT");
            }
        }

        private void DravezaSCROcx1_OnSCRError(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaSCROcx1_OnSCRError", "FAIL");
            End_Unit("77PT");
        }

        /// <summary>The signature, through frmSign as a card trade takes it; without SignYN the work is done.</summary>
        private void Sign_Request()
        {
            if (!m_SignYN)
            {
                End_Unit("0000");
                return;
            }
            // A sign-pad port of 0 ends the request with 77PT without opening frmSign.
            if (Util.Val(ref ComMod.Instance.gSignPadPort) == 0)
            {
                VanMod.call_agent_log_print_rtn("사인패드 포트 미설정", "FAIL");
                End_Unit("77PT");
                return;
            }

            labelStr.Text = " 사인 입력 대기중 입니다....";
            labelTime.Text = "";
            // Paints the new text now, because ShowDialog below holds this method until the
            // signature form closes.
            labelStr.Refresh();

            frmSign m_frmSign = new frmSign();
            m_frmSign.m_PortNo = Util.Val(ref ComMod.Instance.gSignPadPort);
            // Non-digits are removed from the speed setting first, so "115200bps" is passed as
            // 115200.
            m_frmSign.m_PortSpeed = Util.Val(Regex.Replace(ComMod.Instance.gSignPadSpeed, @"\D", ""));
            m_frmSign.m_TranAmt = "00000000";
            m_frmSign.m_SignFileName = m_SignFileName;
            // The signature form gets the full timeout again, not what is left of the card read.
            m_frmSign.gDelayTime = m_TimeOut;
            m_frmSign.ShowDialog();
            // Read before Dispose. A value of 1 maps to 0000, 0 maps to 77PT, and any other value
            // maps to 88ED.
            int nSignChk = m_frmSign.m_SignChk;
            m_frmSign.Dispose();

            VanMod.call_agent_log_print_rtn(string.Format("frmSign.m_SignChk=[{0}]", nSignChk), "STAT");
            End_Unit(nSignChk == 1 ? "0000" : (nSignChk == 0 ? "77PT" : "88ED"));
        }

        private void End_Unit(string resCode)
        {
            if (bExitFlag)
                return;
            bExitFlag = true;
            tmDisp.Enabled = false;
            // Unhooked so a reader event that arrives after this cannot reach the handlers again.
            DisconnectOcxEvent();
            m_ResCode = resCode;
            VanMod.call_agent_log_print_rtn(string.Format("resCode=[{0}]", resCode), "STAT");
            // m_ResCode is set before SaveResult copies it, and SaveResult runs before Close.
            SaveResult();
            Close();
        }

        private void DisconnectOcxEvent()
        {
            DravezaSCROcx1.OnSCREnd -= new EventHandler(DravezaSCROcx1_OnSCREnd);
            DravezaSCROcx1.OnSCRError -= new EventHandler(DravezaSCROcx1_OnSCRError);
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // From the button, the Esc key (also as sent by PosEndEvent) or the timeout; End_Unit runs once.
            if (!bExitFlag)
            {
                VanMod.call_agent_log_print_rtn("ESC", "STAT");
                // The events are unhooked before SCR_Cancel, so an end or error event that the
                // cancel raises reaches no handler.
                DisconnectOcxEvent();
                DravezaSCROcx1.SCR_Cancel();
                End_Unit("88ED");
            }
        }

        private void tmDisp_Tick(object sender, EventArgs e)
        {
            // A tick that arrives after OnClosed has cleared chkVisible only stops the timer.
            if (IntPtr.Zero == chkVisible)
            {
                tmDisp.Enabled = false;
                return;
            }
            // Pre-increment: with a timeout of 60, the first tick shows 59 and the 60th shows 0
            // and cancels.
            labelTime.Text = (m_TimeOut - ++gDelayCnt).ToString();
            if (gDelayCnt >= m_TimeOut)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                // A timeout takes the same path as Esc and gives 88ED.
                buttonESC_Click(this, e);
            }
        }

        private void frmUnit_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 is swallowed; Esc cancels like the button.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                // These keys reach the form even when the button has focus because KeyPreview is
                // set in InitializeComponent.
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
            // Cleared here so that tmDisp_Tick treats the form as closed.
            chkVisible = IntPtr.Zero;
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // By this point SaveResult has already copied m_ResData into UnitRes.
                m_ResData = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form has no border, so only the button, Esc or the timeout ends it. The one-second
        /// interval of tmDisp is what makes each tick count as one second of the countdown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Font fontBold = new Font("나눔고딕", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129)));
            this.label_Title = new Label { AutoSize = true, BackColor = Color.Transparent, Font = fontBold, ForeColor = Color.White, Location = new Point(10, 9) };
            this.label_VersionNum = new Label { AutoSize = true, BackColor = Color.Transparent, Font = new Font("나눔고딕", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129))), ForeColor = Color.WhiteSmoke, Location = new Point(288, 11), Text = "Ver 0.00" };
            this.labelWaitMsg = new Label { BackColor = Color.FromArgb(222, 235, 255), Font = fontBold, Location = new Point(2, 37), Padding = new Padding(10, 0, 10, 0), Size = new Size(346, 50), TextAlign = ContentAlignment.MiddleLeft };
            this.labelStr = new Label { Font = fontBold, ForeColor = Color.White, Location = new Point(12, 96), Size = new Size(270, 26), TextAlign = ContentAlignment.MiddleLeft };
            this.labelTime = new Label { Font = fontBold, ForeColor = Color.White, Location = new Point(290, 96), Size = new Size(50, 26), TextAlign = ContentAlignment.MiddleCenter };
            this.buttonESC = new Button { Font = fontBold, Location = new Point(118, 130), Size = new Size(114, 40), Text = "취소", UseVisualStyleBackColor = true, TabIndex = 1 };
            this.tmDisp = new Timer(this.components) { Interval = 1000 };
            this.DravezaSCROcx1 = new AxDravezaSCROcxLib.AxDravezaSCROcx { Visible = false };
            this.DravezaSCROcx1.OnSCREnd += new EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError += new EventHandler(this.DravezaSCROcx1_OnSCRError);
            this.buttonESC.Click += new EventHandler(this.buttonESC_Click);
            this.tmDisp.Tick += new EventHandler(this.tmDisp_Tick);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(82, 134, 206);
            this.ClientSize = new Size(350, 174);
            this.Controls.AddRange(new Control[] { this.label_VersionNum, this.label_Title, this.labelWaitMsg, this.labelStr, this.labelTime, this.buttonESC, this.DravezaSCROcx1 });
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "frmUnit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmUnit";
            this.TopMost = true;
            this.Shown += new EventHandler(this.frmUnit_Shown);
            this.KeyDown += new KeyEventHandler(this.frmUnit_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
