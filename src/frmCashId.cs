/*
 * Cash-receipt dialog that gets a receipt id when needed, sends one approval or cancel through the
 * hidden DravezaNacfOcx1 control, and leaves the outcome in ComMod.Instance.TradeRes. OnLoad
 * decides from gCashID whether the entry box shows; Shown then starts the approval at once or
 * starts a one-second countdown. OK or Enter leads to Cash_Approval, which fills the control from
 * TradeReq and calls ApplyResultApproval before closing, while ESC, the Esc key or the countdown
 * write 88ED instead. bExitFlag stops a second path once one has begun.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Cash-receipt window (CC approval, CR cancel). The receipt id is gCashID from the request; when the request has
    /// none the customer or cashier types it here. The VAN's answer, or the refusal 88ED on cancel or timeout, is left
    /// in TradeRes for Trade_Process.
    /// </summary>
    public class frmCashId : Form
    {
        /// <summary>
        /// Set as soon as approval starts or a cancel fires; OK and ESC do nothing afterwards.
        /// </summary>
        private bool bExitFlag = false;
        /// <summary>
        /// Countdown length in seconds; the label shows this minus gDelayCnt.
        /// </summary>
        private int gDelayTime;
        private int gDelayCnt;
        /// <summary>
        /// The amount line, reused at the top of both the entry and the waiting message.
        /// </summary>
        private string sAmount = "";
        /// <summary>Holds this form's handle while it is open, IntPtr.Zero when closed (PosEndEvent sends ESC to it).</summary>
        public static IntPtr chkVisible = IntPtr.Zero;
        private System.ComponentModel.IContainer components;
        private Label label_Title;
        private Label label_VersionNum;
        private Label labelWaitMsg;
        private Label labelTime;
        private TextBox textBoxCashId;
        private Button buttonOK;
        private Button buttonESC;
        private Timer tmDisp;
        private AxDravezaNacfOcxLib.AxDravezaNacfOcx DravezaNacfOcx1;

        public frmCashId()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnLoad()", "STAT");
            chkVisible = this.Handle;
            label_VersionNum.Text = Util.GetVarsionString();
            label_Title.Text = ComMod.Instance.ServiceToStr(ComMod.Instance.gReaderComm);

            // An empty gCashID means the id must be typed, so the box, OK and the countdown are
            // shown; otherwise the form goes straight to approval from Shown.
            bool bKeyIn = ComMod.Instance.gCashID.Equals(string.Empty);
            textBoxCashId.Visible = buttonOK.Visible = labelTime.Visible = bKeyIn;
            // The amount comes from the request's Data02_Amount_08 and is formatted by
            // Util.GetTranString.
            sAmount = string.Format("금액:  {0} 원", Util.GetTranString(Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08)));
            labelWaitMsg.Text = Util.StringFormat("{0}{1}{2}", sAmount, Environment.NewLine, bKeyIn ? "현금영수증 번호를 입력하여 주십시오." : "승인 요청 중 입니다....");
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        private void frmCashId_Shown(object sender, EventArgs e)
        {
            // Approval runs from Shown rather than OnLoad, so the window is on screen first; the
            // form closes when Cash_Approval returns.
            if (!textBoxCashId.Visible)
            {
                Cash_Approval();
                return;
            }

            // The entry waits as long as a card read does (IcDelaySec).
            gDelayTime = Util.Val(ref ComMod.Instance.gIcDelayTime);
            // A zero or negative IcDelaySec gives 60 seconds, e.g. "0" becomes 60.
            if (gDelayTime <= 0)
                gDelayTime = 60;
            gDelayCnt = 0;
            labelTime.Text = gDelayTime.ToString();
            textBoxCashId.Focus();
            tmDisp.Enabled = true;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string sCashId = textBoxCashId.Text.Trim();
            // An empty or all-space entry is ignored and the countdown keeps running; after
            // approval or cancel has begun the click does nothing.
            if (bExitFlag || sCashId.Length == 0)
                return;

            VanMod.call_agent_log_print_rtn("확인", "STAT");
            // The typed id goes into gCashID, which Cash_Approval sends as inCashId.
            ComMod.Instance.gCashID = sCashId;
            labelWaitMsg.Text = Util.StringFormat("{0}{1}{2}", sAmount, Environment.NewLine, "승인 요청 중 입니다....");
            Cash_Approval();
        }

        /// <summary>Sends the receipt to the VAN and closes with its answer.</summary>
        private void Cash_Approval()
        {
            // The form is locked first so ESC, OK and the timer cannot act while the approval
            // runs.
            bExitFlag = true;
            tmDisp.Enabled = false;
            textBoxCashId.Enabled = buttonOK.Enabled = buttonESC.Enabled = false;
            // Refresh paints the waiting text immediately, because the steps that follow run on
            // the UI thread without returning to the message loop.
            labelWaitMsg.Refresh();

            // A blank gCatID falls back to gTerminalNo as the terminal id sent to the VAN.
            string strCat = ComMod.Instance.gCatID.Trim().Equals(string.Empty) ? ComMod.Instance.gTerminalNo : ComMod.Instance.gCatID;

            DravezaNacfOcx1.Init();
            DravezaNacfOcx1.inSpecType = "NACF3";
            DravezaNacfOcx1.inTranCode = ComMod.Instance.gReaderComm;
            DravezaNacfOcx1.inCatId = strCat;
            DravezaNacfOcx1.inServerIP = ComMod.Instance.SERVER_IP;
            DravezaNacfOcx1.inServerPort = (int)ComMod.Instance.SERVER_PORT;
            // Cash receipts always go as WCC "K", the code frmMSg uses for keyed cards; on success
            // the same value is copied into TradeRes.Data03_WCC_01.
            DravezaNacfOcx1.inWCC = "K";
            DravezaNacfOcx1.inTranAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data02_Amount_08);
            DravezaNacfOcx1.inVatAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data03_Vat_08);
            DravezaNacfOcx1.inSvcAmt = Util.BytAry2Str(ComMod.Instance.TradeReq.Data04_Tip_08);
            DravezaNacfOcx1.inCashId = ComMod.Instance.gCashID;
            // The request's one-byte trade code is passed as the receipt type.
            DravezaNacfOcx1.inCashType = Util.BytAry2Str(ComMod.Instance.TradeReq.Data07_TradeCode_01);
            // Only a cancel (CR) carries the original approval date and number; an approval leaves
            // them unset.
            if (ComMod.Instance.gReaderComm.Equals("CR"))
            {
                DravezaNacfOcx1.inOrgAuthDate = Util.BytAry2Str(ComMod.Instance.TradeReq.Data05_OrgDate_06);
                DravezaNacfOcx1.inOrgAuthNo = Util.BytAry2Str(ComMod.Instance.TradeReq.Data06_AapprovalNo_13).Trim();
            }

            DravezaNacfOcx1.DRAVEZA_Approval();
            VanMod.call_agent_log_print_rtn(string.Format("outRtn=[{0}] outReplyCode=[{1}]", DravezaNacfOcx1.outRtn, DravezaNacfOcx1.outReplyCode), "STAT");

            ApplyResultApproval();
            DravezaNacfOcx1.Init();
            Close();
        }

        /// <summary>
        /// The VAN's answer into TradeRes, as frmMSg does for card trades: outRtn 0 copies the reply, -23 gives 2323,
        /// anything else 9998.
        /// </summary>
        private void ApplyResultApproval()
        {
            // Only outRtn 0 copies the reply fields; the two error branches set just the code and
            // message and leave the rest of TradeRes as it was.
            if (DravezaNacfOcx1.outRtn.Equals((Int16)0))
            {
                ComMod.Instance.TradeRes.Data03_WCC_01 = Util.Str2Byt(DravezaNacfOcx1.inWCC);
                Util.ByteMemCopy(DravezaNacfOcx1.outReplyCode, ComMod.Instance.TradeRes.Data02_RespCode_04);
                Util.ByteMemCopy(DravezaNacfOcx1.outDisplayMsg, ComMod.Instance.TradeRes.Data20_RespMsg1_40);
                Util.ByteMemCopy(DravezaNacfOcx1.outAuthNo, ComMod.Instance.TradeRes.Data10_AapprovalNo_13);
                Util.ByteMemCopy(DravezaNacfOcx1.outReplyDate, ComMod.Instance.TradeRes.Data11_TradeDate_08);
                // The amount is echoed from the request, not taken from the VAN reply.
                Util.ByteMemCopy(ComMod.Instance.TradeReq.Data02_Amount_08, ComMod.Instance.TradeRes.Data06_Amount_08);
                Util.ByteMemCopy(DravezaNacfOcx1.outIssuerCode, ComMod.Instance.TradeRes.Data16_IssueCD_02);
                Util.ByteMemCopy(DravezaNacfOcx1.outIssuerName, ComMod.Instance.TradeRes.Data17_IssueNm_20);
                Util.ByteMemCopy(DravezaNacfOcx1.outMerchantRegNo, ComMod.Instance.TradeRes.Data18_CommerNo_20);
                Util.ByteMemCopy(DravezaNacfOcx1.outTranNo, ComMod.Instance.TradeRes.Data22_TradeNum_06);
                Util.ByteMemCopy(DravezaNacfOcx1.outTradeReqDate, ComMod.Instance.TradeRes.Data23_TradeReqDate_08);
                Util.ByteMemCopy(DravezaNacfOcx1.outTradeReqTime, ComMod.Instance.TradeRes.Data24_TradeReqTime_06);
                Util.ByteMemCopy(DravezaNacfOcx1.outVanKey, ComMod.Instance.TradeRes.Data25_VanKey_16);
            }
            else if (DravezaNacfOcx1.outRtn.Equals((Int16)(-23)))
            {
                // -23 maps to 2323 with a network-retry message; every other non-zero outRtn maps
                // to 9998 below.
                Util.ByteMemCopy("2323", ComMod.Instance.TradeRes.Data02_RespCode_04);
                Util.ByteMemCopy("네트워크오류<재시도요망!>", ComMod.Instance.TradeRes.Data20_RespMsg1_40);
            }
            else
            {
                Util.ByteMemCopy("9998", ComMod.Instance.TradeRes.Data02_RespCode_04);
                Util.ByteMemCopy("망상오류<재시도요망!>", ComMod.Instance.TradeRes.Data20_RespMsg1_40);
            }
        }

        private void buttonESC_Click(object sender, EventArgs e)
        {
            // Runs once, from the button, the Esc key (also as sent by PosEndEvent) or the timeout; not once the
            // receipt has gone to the VAN.
            if (!bExitFlag)
            {
                VanMod.call_agent_log_print_rtn("ESC", "STAT");
                bExitFlag = true;
                // Writes at offset 0 of the code and first message; other TradeRes fields are left
                // untouched.
                Util.ByteMemCopy("88ED", ComMod.Instance.TradeRes.Data02_RespCode_04, 0);
                Util.ByteMemCopy("종료키 Or 타임아웃", ComMod.Instance.TradeRes.Data20_RespMsg1_40, 0);
                Close();
            }
        }

        private void tmDisp_Tick(object sender, EventArgs e)
        {
            // OnClosed zeroes chkVisible, so a tick that arrives after close stops the timer
            // instead of counting on.
            if (IntPtr.Zero == chkVisible)
            {
                tmDisp.Enabled = false;
                return;
            }
            // Pre-increment: with 60 s the first tick shows 59 and the 60th shows 0 and cancels.
            labelTime.Text = (gDelayTime - ++gDelayCnt).ToString();
            if (gDelayCnt >= gDelayTime)
            {
                VanMod.call_agent_log_print_rtn("TimeOut", "STAT");
                buttonESC_Click(this, e);
            }
        }

        private void frmCashId_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 is swallowed; Esc cancels like the button, Enter confirms the typed id.
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                // Marking Alt+F4 handled keeps the window open; it ends only through OK, ESC or
                // the timeout.
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                buttonESC_Click(this, e);
            }
            else if (e.KeyCode == Keys.Enter && buttonOK.Visible)
            {
                e.SuppressKeyPress = true;
                buttonOK_Click(this, e);
            }
        }

        private void textBoxCashId_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits only (phone, card or business number).
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("OnClosed", "STAT");
            tmDisp.Enabled = false;
            // A zero handle tells the timer, and any code reading chkVisible, that no window is
            // open.
            chkVisible = IntPtr.Zero;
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
        /// Builds a borderless, top-most, centred 350x180 window; KeyPreview lets frmCashId_KeyDown
        /// see Esc and Enter before the focused control. The VAN control is added invisible and
        /// used only for its calls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Font fontBold = new Font("나눔고딕", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129)));
            this.label_Title = new Label { AutoSize = true, BackColor = Color.Transparent, Font = fontBold, ForeColor = Color.White, Location = new Point(10, 9), Text = "현금영수증" };
            this.label_VersionNum = new Label { AutoSize = true, BackColor = Color.Transparent, Font = new Font("나눔고딕", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129))), ForeColor = Color.WhiteSmoke, Location = new Point(288, 11), Text = "Ver 0.00" };
            this.labelWaitMsg = new Label { BackColor = Color.FromArgb(222, 235, 255), Font = fontBold, Location = new Point(2, 37), Padding = new Padding(10, 0, 10, 0), Size = new Size(346, 50), TextAlign = ContentAlignment.MiddleLeft };
            this.textBoxCashId = new TextBox { Font = fontBold, Location = new Point(12, 98), MaxLength = 20, Size = new Size(270, 26), TabIndex = 0 };
            this.labelTime = new Label { Font = fontBold, ForeColor = Color.White, Location = new Point(290, 98), Size = new Size(50, 26), TextAlign = ContentAlignment.MiddleCenter };
            this.buttonOK = new Button { Font = fontBold, Location = new Point(60, 136), Size = new Size(114, 40), Text = "확인", UseVisualStyleBackColor = true, TabIndex = 1 };
            this.buttonESC = new Button { Font = fontBold, Location = new Point(176, 136), Size = new Size(114, 40), Text = "취소", UseVisualStyleBackColor = true, TabIndex = 2 };
            this.tmDisp = new Timer(this.components) { Interval = 1000 };
            this.DravezaNacfOcx1 = new AxDravezaNacfOcxLib.AxDravezaNacfOcx { Visible = false };
            this.textBoxCashId.KeyPress += new KeyPressEventHandler(this.textBoxCashId_KeyPress);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonESC.Click += new EventHandler(this.buttonESC_Click);
            this.tmDisp.Tick += new EventHandler(this.tmDisp_Tick);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(82, 134, 206);
            this.ClientSize = new Size(350, 180);
            this.Controls.AddRange(new Control[] { this.label_VersionNum, this.label_Title, this.labelWaitMsg, this.textBoxCashId, this.labelTime, this.buttonOK, this.buttonESC, this.DravezaNacfOcx1 });
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "frmCashId";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmCashId";
            this.TopMost = true;
            this.Shown += new EventHandler(this.frmCashId_Shown);
            this.KeyDown += new KeyEventHandler(this.frmCashId_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
