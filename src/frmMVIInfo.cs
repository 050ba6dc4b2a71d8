/*
 * A borderless, topmost dialog showing one row per entry of ComMod.Instance.gMviRate: a VAN name,
 * an editable rate box and a read-only service count. InitializeComponent builds the rows and
 * sizes the panel from gMviRate.Length at construction. OnLoad loads rates and counts through
 * ComMod and fills the rows, and Save writes only the trimmed rates back before closing. A static
 * flag, set on load and cleared on close, lets callers check IsAlreadyShown before opening
 * another.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// MVI 설정 : MVIInfo.ini 의 VAN 별 비율(수정 가능)과 서비스 수
    /// </summary>
    public class frmMVIInfo : Form
    {
        /// <summary>
        /// 창이 열려 있는 동안 true (트레이 메뉴 중복 실행 방지)
        /// </summary>
        private static bool m_bShown = false;

        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Parallel arrays: element i of each is row i, matching gMviRate[i] and gMviCount[i].
        /// </summary>
        private System.Windows.Forms.Label[] labelVan;
        private System.Windows.Forms.TextBox[] textBoxRate;
        private System.Windows.Forms.Label[] labelCount;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonClose;

        public frmMVIInfo()
        {
            InitializeComponent();
        }

        public static bool IsAlreadyShown()
        {
            return m_bShown;
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("frmMVIInfo OnLoad()", readLogType.STAT);
            m_bShown = true;
            label_VersionNum.Text = Util.GetVarsionString();

            ComMod.Instance.Load_Ini_MviRate();
            ComMod.Instance.Load_Ini_MviCount();
            // The loop expects gMviRate to keep the length the rows were built with, and gMviCount
            // to be at least that long.
            for (int i = 0; i < ComMod.Instance.gMviRate.Length; i++)
            {
                // GetVanName takes a one-based number, so row 0 shows VAN 1.
                labelVan[i].Text = ComMod.Instance.GetVanName(i + 1);
                textBoxRate[i].Text = ComMod.Instance.gMviRate[i];
                labelCount[i].Text = ComMod.Instance.gMviCount[i];
            }
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            m_bShown = false;
            base.OnClosed(e);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("MVI 비율 저장", readLogType.STAT);
            for (int i = 0; i < ComMod.Instance.gMviRate.Length; i++)
            {
                // Only rates are copied back; counts stay as loaded.
                ComMod.Instance.gMviRate[i] = textBoxRate[i].Text.Trim();
            }
            ComMod.Instance.Save_Ini_MviRate();
            this.Close();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.buttonSave.Click -= new System.EventHandler(this.buttonSave_Click);
                this.buttonClose.Click -= new System.EventHandler(this.buttonClose_Click);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are 28 pixels apart, so with 3 rows the panel is 40 + 84 = 124 high, ends at 204,
        /// the buttons sit at 210, and the client height is 252.
        /// </summary>
        private void InitializeComponent()
        {
            Font font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelVan = new System.Windows.Forms.Label[ComMod.Instance.gMviRate.Length];
            this.textBoxRate = new System.Windows.Forms.TextBox[ComMod.Instance.gMviRate.Length];
            this.labelCount = new System.Windows.Forms.Label[ComMod.Instance.gMviRate.Length];
            this.panel1.SuspendLayout();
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
            this.label_Title.Text = "MVI 설정";
            // 
            // panel1 : VAN / 비율 / 서비스 수
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.panel1.Font = font;
            this.panel1.Location = new System.Drawing.Point(0, 80);
            this.panel1.Size = new System.Drawing.Size(350, 40 + 28 * this.labelVan.Length);
            this.panel1.Controls.Add(new Label() { Text = "VAN", Location = new Point(14, 10), AutoSize = true });
            this.panel1.Controls.Add(new Label() { Text = "비율", Location = new Point(130, 10), AutoSize = true });
            this.panel1.Controls.Add(new Label() { Text = "서비스 수", Location = new Point(240, 10), AutoSize = true });
            for (int i = 0; i < this.labelVan.Length; i++)
            {
                this.labelVan[i] = new Label() { Location = new Point(14, 38 + 28 * i), AutoSize = true };
                this.textBoxRate[i] = new TextBox() { Name = "textBoxRate" + i, Location = new Point(130, 35 + 28 * i), Size = new Size(80, 21), TabIndex = i };
                this.labelCount[i] = new Label() { Location = new Point(240, 38 + 28 * i), AutoSize = true };
                this.panel1.Controls.Add(this.labelVan[i]);
                this.panel1.Controls.Add(this.textBoxRate[i]);
                this.panel1.Controls.Add(this.labelCount[i]);
            }
            // 
            // buttonSave
            // 
            this.buttonSave.Font = font;
            this.buttonSave.Location = new System.Drawing.Point(118, this.panel1.Bottom + 6);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(114, 36);
            this.buttonSave.TabIndex = 20;
            this.buttonSave.Text = "저장";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Font = font;
            this.buttonClose.Location = new System.Drawing.Point(233, this.panel1.Bottom + 6);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(114, 36);
            this.buttonClose.TabIndex = 21;
            this.buttonClose.Text = "닫기";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // frmMVIInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(350, this.panel1.Bottom + 48);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.label_VersionNum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmMVIInfo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMVIInfo";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
