/*
 * Shows a borderless, topmost window in the centre of the screen with the agent name, version,
 * reader ID and terminal number. Its button closes it, and so does ESC, because the button is also
 * the CancelButton. A static flag is set in OnLoad and cleared in OnClosed, so callers can ask
 * IsAlreadyShown before they open a second copy. The flag is static, so every instance shares it.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// DRAVEZA Agent 정보 : Agent 이름, 버전, 리더기 ID, 단말기 번호
    /// </summary>
    public class About : Form
    {
        /// <summary>
        /// 창이 열려 있는 동안 true (트레이 메뉴 중복 실행 방지)
        /// </summary>
        private static bool m_bShown = false;

        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button buttonClose;

        public About()
        {
            InitializeComponent();
        }

        public static bool IsAlreadyShown()
        {
            return m_bShown;
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("About OnLoad()", readLogType.STAT);
            m_bShown = true;
            label_VersionNum.Text = Util.GetVarsionString();
            // The version is read again here for the body text. {4} is the newline placed between
            // the four lines, and the reader ID is trimmed of surrounding whitespace.
            labelInfo.Text = string.Format("Agent 이름 : {0}{4}버전 : {1}{4}리더기 ID : {2}{4}단말기 번호 : {3}",
                ComMod.Instance.AGT_NAME, Util.GetVarsionString(), ComMod.Instance.gReaderID.Trim(), ComMod.Instance.gTerminalNo, Environment.NewLine);
            // This runs after InitializeComponent, so its colour replaces the designer's, for
            // example giving a different colour in test mode.
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            m_bShown = false;
            base.OnClosed(e);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.buttonClose.Click -= new System.EventHandler(this.buttonClose_Click);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_VersionNum
            // 
            this.label_VersionNum.AutoSize = true;
            this.label_VersionNum.Font = new System.Drawing.Font("나눔고딕", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_VersionNum.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label_VersionNum.Location = new System.Drawing.Point(288, 11);
            this.label_VersionNum.Text = "Ver 0.00";
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.Font = new System.Drawing.Font("나눔고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_Title.ForeColor = System.Drawing.Color.White;
            this.label_Title.Location = new System.Drawing.Point(12, 46);
            this.label_Title.Text = "DRAVEZA Agent 정보";
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.labelInfo.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelInfo.Location = new System.Drawing.Point(0, 80);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Padding = new System.Windows.Forms.Padding(14, 0, 0, 0);
            this.labelInfo.Size = new System.Drawing.Size(350, 100);
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonClose
            // 
            this.buttonClose.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.buttonClose.Location = new System.Drawing.Point(233, 188);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(114, 36);
            this.buttonClose.Text = "확인";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(350, 230);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.label_VersionNum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
