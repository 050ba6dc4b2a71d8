/*
 * Runs a signature-capture dialog for a payment amount. On load it picks one of two ActiveX
 * signing controls by port number and shows the amount. Once shown, it sends the signing request
 * and starts a one-second countdown timer. The first of these wins: a control's end event or the
 * confirm button writing the signature bitmap to m_SignFileName, a control's error event, cancel
 * or Escape, or the timer reaching gDelayTime ticks. Each path sets m_SignChk and closes the form,
 * and OnClosed then stops the timer and clears the port, speed and delay fields.
 */
namespace GalvaRel 
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Sign-capture window. m_PortNo of -1 selects the on-screen DravezaTS1 control, and any other
    /// value selects the DravezaSignOcx1 pad on that COM port. The result is left in m_SignChk: 1 when
    /// a bitmap was requested, 0 on a device error or if the window closes another way, -1 on
    /// cancel, -2 on timeout.
    /// </summary>
    public class frmSign : Form 
    { 
        /// <summary>
        /// Baud rate for the pad control, narrowed to int when applied.
        /// </summary>
        public long m_PortSpeed;
        public int m_PortNo;
        /// <summary>
        /// Timeout counted in timer ticks of one second; OnReady replaces zero with 60.
        /// </summary>
        public int gDelayTime;
        /// <summary>
        /// Amount text inserted into the fixed sign-data template and, through Util.GetTranString,
        /// into the prompt label.
        /// </summary>
        public string m_TranAmt; 
        /// <summary>
        /// Output path handed to DravezaGetSignBMP for the captured bitmap.
        /// </summary>
        public string m_SignFileName;
        public int m_SignChk;

        /// <summary>
        /// Set by cancel after it detaches its handlers. It makes a second cancel do nothing and
        /// tells OnLoad to reattach them.
        /// </summary>
        private bool bExitFlag = false;
        private int gDelayCnt;
        /// <summary>
        /// Window handle of the open form, shared by all instances; tmDisp_Tick turns the timer off
        /// when this is zero.
        /// </summary>
        public static IntPtr chkVisible = IntPtr.Zero;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelWaitMsg;
        private AxDravezaSignOcxLib.AxDravezaSignOcx DravezaSignOcx1;
        private System.Windows.Forms.Button buttonRetry;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonESC;
        private System.Windows.Forms.Timer tmDisp;
        private AxKISTSLib.AxDravezaTS DravezaTS1;
        private System.Windows.Forms.Label label_Title;

        /// <summary>
        /// 가맹점 전문 처리 완료 후 사인 요청
        /// </summary>
        void OnReady()
        {
            VanMod.call_agent_log_print_rtn("OnReady()", "STAT");
            string sSignData;
            // -1 sends the request to the on-screen control; otherwise the pad on COM m_PortNo
            // gets it. Both use the same template with the amount inserted.
            if (m_PortNo == -1)
            {
                sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);
                DravezaTS1.DravezaElecSign("1234567890123456    ", sSignData);
            }
            else
            {
                // When the reader and the pad share a port, the code waits 200 ms before
                // configuring the pad.
                if (Util.IsReaderPadPortSame())
                {
                    Util.Sleep(200, true);
                }

                // Port and baud are applied before each request, so values set by the caller
                // before showing take effect.
                DravezaSignOcx1.SetPortNo((short)m_PortNo);
                DravezaSignOcx1.SetBaudRate((int)m_PortSpeed);

                sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);
                // A flag of "1" sends the four configured message lines to the pad together with
                // the request.
                if(ComMod.Instance.gChkSignMsg.Equals("1"))
                {
                    DravezaSignOcx1.DravezaElecSignMsg("1234567890123456    ", sSignData, ComMod.Instance.gSignMsg1, ComMod.Instance.gSignMsg2, ComMod.Instance.gSignMsg3, ComMod.Instance.gSignMsg4);
                }
                else
                {
                    DravezaSignOcx1.DravezaElecSign("1234567890123456    ", sSignData);
                }
            }

            // With the 1000 ms timer interval, the default of 60 gives about one minute before the
            // timeout path runs.
            if (gDelayTime == 0)
                gDelayTime = 60;

            // The count restarts before the timer is enabled, so each showing gets the full delay.
            gDelayCnt = 0;
            tmDisp.Enabled = true;
        }

        public frmSign()
        {
            InitializeComponent();
        }
       
        private void SetFormVisibility()
        {
            // The window is hidden (minimized and fully transparent) only when the reader type is
            // not "CK", the sign-UI flag is "0" and the pad port is not -1. In that case the
            // events and the timer still run without a visible window.
            if (!ComMod.Instance.gReaderComm.Equals("CK") && ComMod.Instance.gChkSignUI.Equals("0") &&
                Util.Val(ref ComMod.Instance.gSignPadPort) != -1)
            {
                WindowState = FormWindowState.Minimized;
                Opacity = 0;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
                this.Opacity = 1;
                Refresh();
            }
        }
        
        private void buttonBack_Click(object sender, EventArgs e)
        {
            // 확인
            VanMod.call_agent_log_print_rtn("확인", "STAT");
            string sSignData;
            sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);

            // Visibility shows which control OnLoad chose. With the pad, nothing is saved and the
            // form stays open until strYNSignStarted is "Y".
            if(DravezaSignOcx1.Visible)
            {
                if (DravezaSignOcx1.strYNSignStarted.Equals("Y"))
                {
                    this.DravezaSignOcx1.DravezaGetSignBMP("1234567890123456    ", sSignData, m_SignFileName);
                }
                else
                {
                    return;
                }
            }
            else
            {
                this.DravezaTS1.DravezaGetSignBMP("1234567890123456    ", sSignData, m_SignFileName);
            }

            // Reached only after the bitmap call, because the pad branch above returns without
            // touching m_SignChk.
            m_SignChk = 1;
            this.Close();

        }

        /// <summary>
        /// Detaches the four device event handlers, so a late end or error event cannot overwrite
        /// the -1 that cancel sets.
        /// </summary>
        private void DisconnectOcxEvent()
        {
            DravezaSignOcx1.OnPadError -= new EventHandler(DravezaSignOcx1_OnPadError);
            DravezaSignOcx1.OnSignEnd -= new EventHandler(DravezaSignOcx1_OnSignEnd);
            DravezaTS1.OnTsEnd -= new EventHandler(DravezaTs1_OnTsEnd);
            DravezaTS1.OnTsError -= new EventHandler(DravezaTs1_OnTsError);
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // Detaching the button and timer handlers as well keeps a click or tick that is
            // already queued from closing the form again with another result.
            if(!bExitFlag)
            {
                VanMod.call_agent_log_print_rtn("ESC", "STAT");
                DisconnectOcxEvent();

                this.buttonRetry.Click -= new EventHandler(this.buttonRetry_Click);
                this.buttonBack.Click -= new EventHandler(this.buttonBack_Click);
                this.buttonESC.Click -= new EventHandler(this.buttonESC_Click);
                this.tmDisp.Tick -= new EventHandler(this.tmDisp_Tick);

                bExitFlag = true;
                m_SignChk = -1;
                this.Close();
            }
        }

        /// <summary>
        /// Restarts signing on the chosen control after a 200 ms pause and resets the timeout
        /// count. Unlike OnReady, it does not check for a shared reader port.
        /// </summary>
        private void buttonRetry_Click(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("재시도", "STAT");
            string sSignData;
            if (m_PortNo == -1)
            {
                sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);
                Util.Sleep(200, true);

                DravezaTS1.DravezaElecSign("1234567890123456    ", sSignData);
            }
            else
            {
                DravezaSignOcx1.SetPortNo((short)m_PortNo);
                DravezaSignOcx1.SetBaudRate((int)m_PortSpeed);

                sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);

                Util.Sleep(200, true);
                if (ComMod.Instance.gChkSignMsg.Equals("1"))
                {
                    DravezaSignOcx1.DravezaElecSignMsg("1234567890123456    ", sSignData, ComMod.Instance.gSignMsg1, ComMod.Instance.gSignMsg2, ComMod.Instance.gSignMsg3, ComMod.Instance.gSignMsg4);
                }
                else
                {
                    DravezaSignOcx1.DravezaElecSign("1234567890123456    ", sSignData);
                }
            }

            // The retry gets the full gDelayTime ticks again.
            this.gDelayCnt = 0;
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnLoad()", "STAT");
            label_VersionNum.Text = Util.GetVarsionString();

            // Stored before the timer starts, because tmDisp_Tick disables the timer while this is
            // zero.
            chkVisible = this.Handle;
            this.SetFormVisibility();
                      
            label_VersionNum.Text = Util.GetVarsionString();
            // Both controls sit in the same area, and only one is made visible. buttonBack_Click
            // later uses that visibility to pick the control.
            DravezaSignOcx1.Visible = false;
            DravezaTS1.Visible = false;

            if (m_PortNo == -1)
            {
                DravezaTS1.Visible = true;
            }
            else
            {
                DravezaSignOcx1.Visible = true;
            }

            string sTranAmt = Util.GetTranString(m_TranAmt);
            labelWaitMsg.Text = string.Format("결제금액:  {0} 원 서명하여 주십시오.", sTranAmt);
            Util.SetFormColor(this);
            // Reset on each load so a reused instance does not report the previous result.
            m_SignChk = 0;

            // A reused instance that ended by cancel gets back the handlers that cancel detached.
            if (bExitFlag)
            {
                bExitFlag = false;
                DravezaSignOcx1.OnPadError += new EventHandler(DravezaSignOcx1_OnPadError);
                DravezaSignOcx1.OnSignEnd += new EventHandler(DravezaSignOcx1_OnSignEnd);
                DravezaTS1.OnTsEnd += new EventHandler(DravezaTs1_OnTsEnd);
                DravezaTS1.OnTsError += new EventHandler(DravezaTs1_OnTsError);
                this.buttonRetry.Click += new EventHandler(this.buttonRetry_Click);
                this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
                this.buttonESC.Click += new EventHandler(this.buttonESC_Click);
                this.tmDisp.Tick += new EventHandler(this.tmDisp_Tick);
            }
                        
            base.OnLoad(e);
        }
       
        /// <summary>
        /// Signing starts on Shown rather than on Load, once the window and the chosen control are
        /// on screen.
        /// </summary>
        private void frmSign_Shown(object sender, EventArgs e)
        {
            OnReady();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // 27 is Escape. It cancels only while the cancel button is visible, and KeyPreview
            // lets the form see the key first.
            if ((int)27 == e.KeyChar)
            {
                VanMod.call_agent_log_print_rtn("OnKeyPress()", "STAT");
                if (this.buttonESC.Visible)
                {
                    buttonESC_Click(this, e);
                }
            }

            base.OnKeyPress(e);
        }        

        private void DravezaSignOcx1_OnPadError(object sender, System.EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaSignOcx1_OnPadError", "FAIL");
            // The message names the port, so m_PortNo 3 shows COM3. A 1000 ms Util.Sleep follows
            // before the form closes.
            m_SignChk = 0;
            labelWaitMsg.Text = string.Format("서명패드 연결오류. 포트[COM{0}]", m_PortNo);
            Util.Sleep(1000, true);
            Close();
        }

        private void DravezaSignOcx1_OnSignEnd(object sender, System.EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaSignOcx1_OnSignEnd", "STAT");
            string sSignData;
            sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);
            // Writes the bitmap with the same template and file name as the confirm button, so the
            // pad finishing on its own gives the same result as confirming.
            this.DravezaSignOcx1.DravezaGetSignBMP("1234567890123456    ", sSignData, m_SignFileName);
            m_SignChk = 1;

            Close();
        }

        private void DravezaTs1_OnTsEnd(object sender, System.EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaTs1_OnTsEnd", "STAT");
            string sSignData;
            sSignData = string.Format(@"12345678        0000000000011603170000{0}000000000000001", m_TranAmt);

            DravezaTS1.DravezaGetSignBMP("1234567890123456    ", sSignData, m_SignFileName);
            m_SignChk = 1;
            Close();
        }

        private void DravezaTs1_OnTsError(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("DravezaTs1_OnTsError", "FAIL");
            // The on-screen control's error follows the pad error path: result 0, message, 1000 ms
            // wait, close.
            m_SignChk = 0;
            labelWaitMsg.Text = "서명 오류.";
            Util.Sleep(1000, true);
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnClosed", "STAT");
            // Stopping the timer and clearing the shared handle here keeps any later tick from
            // reaching Close.
            tmDisp.Enabled = false;
            chkVisible = IntPtr.Zero;
            // Port, speed and delay are cleared, so a caller that shows this instance again must
            // set them again. A zero delay becomes 60 in OnReady.
            m_PortNo = 0;
            m_PortSpeed = 0;

            gDelayTime = 0;
            gDelayCnt = 0;

            base.OnClosed(e);
        }

        private void tmDisp_Tick(object sender, EventArgs e)
        {
            // When the handle has been cleared, the timer is switched off, but the current tick is
            // still counted below.
            if (IntPtr.Zero == chkVisible)
            {
                tmDisp.Enabled = false;
                VanMod.call_agent_log_print_rtn("tmDisp.Enabled False", "STAT");
            }
            ++gDelayCnt;
            // Only equality is tested. With gDelayTime 60, the timeout runs on the sixtieth tick
            // and sets the -2 result.
            if (gDelayCnt == gDelayTime)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                m_SignChk = -2;
                Close();
            }
        }

        private void frmSign_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks Alt+F4 as handled; other keys pass through unchanged.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                e.Handled = true;
            }
        }

        private delegate void WorkUnitHandler();

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached and the string fields cleared only when disposing with a
            // component container present.
            if (disposing && (components != null))
            {
                components.Dispose();

                if (!Object.ReferenceEquals(m_TranAmt,null))
                    m_TranAmt = null;
                if (!Object.ReferenceEquals(m_SignFileName,null))
                    m_SignFileName = null;

                DravezaSignOcx1.OnPadError -= new EventHandler(DravezaSignOcx1_OnPadError);
                DravezaSignOcx1.OnSignEnd -= new EventHandler(DravezaSignOcx1_OnSignEnd);

                this.buttonRetry.Click -= new System.EventHandler(this.buttonRetry_Click);
                this.buttonBack.Click -= new System.EventHandler(this.buttonBack_Click);
                this.buttonESC.Click -= new System.EventHandler(this.buttonESC_Click);
                this.tmDisp.Tick -= new System.EventHandler(this.tmDisp_Tick);

                DravezaTS1.OnTsEnd -= new EventHandler(DravezaTs1_OnTsEnd);
                DravezaTS1.OnTsError -= new EventHandler(DravezaTs1_OnTsError);

                this.Shown -= new System.EventHandler(this.frmSign_Shown);
                this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.frmSign_KeyDown);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: both signing controls occupy the same 344x242 area at (3,75) and the
        /// timer ticks every 1000 ms. The device, button and timer handlers attached here are the
        /// ones cancel detaches and OnLoad reattaches.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSign));
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelWaitMsg = new System.Windows.Forms.Label();
            this.DravezaSignOcx1 = new AxDravezaSignOcxLib.AxDravezaSignOcx();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonESC = new System.Windows.Forms.Button();
            this.tmDisp = new System.Windows.Forms.Timer(this.components);
            this.DravezaTS1 = new AxKISTSLib.AxDravezaTS();
            this.label_Title = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pictureBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSignOcx1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaTS1)).BeginInit();
            this.SuspendLayout();
            // 
            // label_VersionNum
            // 
            this.label_VersionNum.AutoSize = true;
            this.label_VersionNum.BackColor = System.Drawing.Color.Transparent;
            this.label_VersionNum.Font = new System.Drawing.Font("나눔고딕", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_VersionNum.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label_VersionNum.Location = new System.Drawing.Point(288, 11);
            this.label_VersionNum.Name = "label_VersionNum";
            this.label_VersionNum.Size = new System.Drawing.Size(51, 13);
            this.label_VersionNum.TabIndex = 6;
            this.label_VersionNum.Text = "Ver 0.00";
            this.label_VersionNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Controls.Add(this.label_VersionNum);
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(350, 37);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            // 
            // labelWaitMsg
            // 
            this.labelWaitMsg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.labelWaitMsg.Font = new System.Drawing.Font("나눔고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelWaitMsg.Location = new System.Drawing.Point(2, 37);
            this.labelWaitMsg.Name = "labelWaitMsg";
            this.labelWaitMsg.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.labelWaitMsg.Size = new System.Drawing.Size(346, 35);
            this.labelWaitMsg.TabIndex = 17;
            this.labelWaitMsg.Text = "서명하여 주십시오.";
            this.labelWaitMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DravezaSignOcx1
            // 
            this.DravezaSignOcx1.Enabled = true;
            this.DravezaSignOcx1.Location = new System.Drawing.Point(3, 75);
            this.DravezaSignOcx1.Name = "DravezaSignOcx1";
            this.DravezaSignOcx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaSignOcx1.OcxState")));
            this.DravezaSignOcx1.Size = new System.Drawing.Size(344, 242);
            this.DravezaSignOcx1.TabIndex = 18;
            this.DravezaSignOcx1.OnSignEnd += new System.EventHandler(this.DravezaSignOcx1_OnSignEnd);
            this.DravezaSignOcx1.OnPadError += new System.EventHandler(this.DravezaSignOcx1_OnPadError);
            // 
            // buttonRetry
            // 
            this.buttonRetry.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonRetry.BackgroundImage")));
            this.buttonRetry.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonRetry.Location = new System.Drawing.Point(3, 318);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(114, 40);
            this.buttonRetry.TabIndex = 1;
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // buttonBack
            // 
            this.buttonBack.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonBack.BackgroundImage")));
            this.buttonBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonBack.Location = new System.Drawing.Point(233, 318);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(114, 40);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonESC
            // 
            this.buttonESC.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonESC.BackgroundImage")));
            this.buttonESC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonESC.Location = new System.Drawing.Point(118, 318);
            this.buttonESC.Name = "buttonESC";
            this.buttonESC.Size = new System.Drawing.Size(114, 40);
            this.buttonESC.TabIndex = 2;
            this.buttonESC.UseVisualStyleBackColor = true;
            this.buttonESC.Click += new System.EventHandler(this.buttonESC_Click);
            // 
            // tmDisp
            // 
            this.tmDisp.Interval = 1000;
            this.tmDisp.Tick += new System.EventHandler(this.tmDisp_Tick);
            // 
            // DravezaTS1
            // 
            this.DravezaTS1.Enabled = true;
            this.DravezaTS1.Location = new System.Drawing.Point(3, 75);
            this.DravezaTS1.Name = "DravezaTS1";
            this.DravezaTS1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaTS1.OcxState")));
            this.DravezaTS1.Size = new System.Drawing.Size(344, 242);
            this.DravezaTS1.TabIndex = 22;
            this.DravezaTS1.OnTsEnd += new System.EventHandler(this.DravezaTs1_OnTsEnd);
            this.DravezaTS1.OnTsError += new System.EventHandler(this.DravezaTs1_OnTsError);
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.BackColor = System.Drawing.Color.Transparent;
            this.label_Title.Font = new System.Drawing.Font("나눔고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_Title.ForeColor = System.Drawing.Color.White;
            this.label_Title.Location = new System.Drawing.Point(47, 46);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(84, 19);
            this.label_Title.TabIndex = 24;
            this.label_Title.Text = "OBRENOR";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmSign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.ClientSize = new System.Drawing.Size(350, 360);
            this.Controls.Add(this.DravezaTS1);
            this.Controls.Add(this.buttonESC);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.DravezaSignOcx1);
            this.Controls.Add(this.labelWaitMsg);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label_Title);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmSign";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSign";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.frmSign_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSign_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pictureBox1.ResumeLayout(false);
            this.pictureBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSignOcx1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaTS1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
