/*
 * Builds a D1 (approve) or D2 (cancel) request frame from the typed values and hands it to the
 * open DravezaAgent form's Parsing_Trade, the same entry a POS request takes. It then shows frmMSg
 * modally and reads the reply code, message and approval number from ComMod.Instance.TradeRes once
 * that window closes. The combo box picks the command and the text boxes fill fixed-width data
 * fields. State passes between the steps only through ComMod.Instance. Clear_Buff is called last,
 * after the result has been shown and logged.
 */
namespace GalvaRel
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// 테스트 결제 (인증 모드 CERT_YN=Y). 입력값으로 POS 의 D1(승인)/D2(취소) 요청 전문을 만들어
    /// POS 요청과 같은 길(DravezaAgent.Parsing_Trade, frmMSg)로 처리하고 응답코드, 메시지, 승인번호를 보여준다.
    /// </summary>
    public class frmPayment : Form
    {
        /// <summary>
        /// D1/D2 요청 전문의 데이터부 길이 (DravezaAgent.Parsing_Trade 가 읽는 필드의 합)
        /// </summary>
        private const int TRADE_REQ_DATA_SIZE = 434;

        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox comboBox_Type;
        private System.Windows.Forms.TextBox textBox_Amount;
        private System.Windows.Forms.TextBox textBox_Vat;
        private System.Windows.Forms.TextBox textBox_Tip;
        private System.Windows.Forms.TextBox textBox_Monthly;
        private System.Windows.Forms.TextBox textBox_OrgAppNo;
        private System.Windows.Forms.TextBox textBox_OrgDate;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.Button buttonPay;
        private System.Windows.Forms.Button buttonClose;

        public frmPayment()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("frmPayment OnLoad()", readLogType.STAT);
            label_VersionNum.Text = Util.GetVarsionString();
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        private void buttonPay_Click(object sender, EventArgs e)
        {
            // Index 1 is "취소 (D2)". Any other index, including the default 0, sends D1.
            string sCommand = comboBox_Type.SelectedIndex.Equals(1) ? "D2" : "D1";
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}", "테스트 결제 ", sCommand), readLogType.STAT);

            // 요청 전문 : STX + 명령 + 길이(4) + 할부, 금액, 부가세, 봉사료, 원거래일자, 원승인번호, 거래구분/출력/현금ID(공백), 서명여부 'Y', 나머지 공백 + ETX + LRC
            string sData = string.Format("{0:00}{1:00000000}{2:00000000}{3:00000000}{4,-6}{5,-13}{6,-22}{7}",
                Util.Val(textBox_Monthly.Text.Trim()), Util.Val(textBox_Amount.Text.Trim()), Util.Val(textBox_Vat.Text.Trim()), Util.Val(textBox_Tip.Text.Trim()),
                textBox_OrgDate.Text.Trim(), textBox_OrgAppNo.Text.Trim(), "", "Y").PadRight(TRADE_REQ_DATA_SIZE);
            // The frame is STX, the two-letter command, the data length as four digits ("0434"),
            // the data, ETX and one trailing space. That space reserves the check byte written
            // next. Example: 3 months and amount 10000 make the data start "0300010000". The
            // formatted fields take 68 chars and PadRight fills them out to 434.
            byte[] bytReq = Util.Str2BytAry(string.Format("{0}{1}{2:D4}{3}{4} ", (char)Util.STX, sCommand, TRADE_REQ_DATA_SIZE, sData, (char)ComMod.ETX));
            // The last byte is replaced by Make_Crc_Array over every byte before it, from STX
            // through ETX.
            bytReq[bytReq.Length - 1] = (byte)Util.Make_Crc_Array(bytReq, bytReq.Length - 1);

            // gReaderComm holds the current two-letter command and is set before the frame is
            // parsed, as for a request from the POS.
            ComMod.Instance.gReaderComm = sCommand;
            // First() throws InvalidOperationException when no DravezaAgent form is open, so the
            // main agent form must already exist.
            Application.OpenForms.OfType<DravezaAgent>().First().Parsing_Trade(bytReq);

            var frmMsg = new frmMSg();
            // The transaction runs inside this modal window. The reply fields below are read only
            // after it closes.
            frmMsg.ShowDialog();
            frmMsg.Dispose();

            // Each reply field is a byte array. Trimming NUL and space padding shows an unfilled
            // field as blank.
            labelResult.Text = string.Format("응답코드 : {0}{3}응답메시지 : {1}{3}승인번호 : {2}",
                Util.BytAry2Str(ComMod.Instance.TradeRes.Data02_RespCode_04).Trim('\0', ' '),
                Util.BytAry2Str(ComMod.Instance.TradeRes.Data20_RespMsg1_40).Trim('\0', ' '),
                Util.BytAry2Str(ComMod.Instance.TradeRes.Data10_AapprovalNo_13).Trim('\0', ' '), Environment.NewLine);
            VanMod.call_agent_log_print_rtn(labelResult.Text, readLogType.STAT);

            // Buffers are cleared only after the label text is built and logged, since that text
            // reads TradeRes.
            ComMod.Instance.Clear_Buff();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.buttonPay.Click -= new System.EventHandler(this.buttonPay_Click);
                this.buttonClose.Click -= new System.EventHandler(this.buttonClose_Click);
            }
            base.Dispose(disposing);
        }

        private TextBox AddRow(string caption, string value)
        {
            // Each row adds a label and a text box, so Controls.Count / 2 is the row index. The
            // combo row already holds 2 controls, so the first call gets y = 10 + 27 = 37 and the
            // sixth gets 10 + 27*6 = 172, just above labelResult at 200.
            int y = 10 + 27 * (this.panel1.Controls.Count / 2);
            TextBox textBox = new TextBox() { Text = value, Location = new Point(150, y), Size = new Size(170, 21) };
            this.panel1.Controls.Add(new Label() { Text = caption, Location = new Point(14, y + 3), AutoSize = true });
            this.panel1.Controls.Add(textBox);
            return textBox;
        }

        private void InitializeComponent()
        {
            Font font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBox_Type = new System.Windows.Forms.ComboBox();
            this.labelResult = new System.Windows.Forms.Label();
            this.buttonPay = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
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
            this.label_Title.Text = "테스트 결제";
            // 
            // panel1 : 거래구분, 금액, 부가세, 봉사료, 할부, 원승인번호, 원거래일자, 결과
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.panel1.Font = font;
            this.panel1.Location = new System.Drawing.Point(0, 80);
            this.panel1.Size = new System.Drawing.Size(350, 290);
            this.panel1.Controls.Add(new Label() { Text = "거래구분", Location = new Point(14, 13), AutoSize = true });
            this.comboBox_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Type.Items.AddRange(new object[] { "승인 (D1)", "취소 (D2)" });
            this.comboBox_Type.Location = new System.Drawing.Point(150, 10);
            this.comboBox_Type.Size = new System.Drawing.Size(170, 21);
            this.comboBox_Type.SelectedIndex = 0;
            this.panel1.Controls.Add(this.comboBox_Type);
            this.textBox_Amount = AddRow("결제금액", "");
            this.textBox_Vat = AddRow("부가세액", "");
            this.textBox_Tip = AddRow("봉사료", "");
            this.textBox_Monthly = AddRow("할부개월", "");
            this.textBox_OrgAppNo = AddRow("원승인번호", "");
            this.textBox_OrgDate = AddRow("원거래일자(YYMMDD)", "");
            this.labelResult.Location = new System.Drawing.Point(14, 200);
            this.labelResult.Size = new System.Drawing.Size(320, 80);
            this.panel1.Controls.Add(this.labelResult);
            // 
            // buttonPay
            // 
            this.buttonPay.Font = font;
            this.buttonPay.Location = new System.Drawing.Point(118, 376);
            this.buttonPay.Name = "buttonPay";
            this.buttonPay.Size = new System.Drawing.Size(114, 36);
            this.buttonPay.Text = "결제";
            this.buttonPay.UseVisualStyleBackColor = true;
            this.buttonPay.Click += new System.EventHandler(this.buttonPay_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Font = font;
            this.buttonClose.Location = new System.Drawing.Point(233, 376);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(114, 36);
            this.buttonClose.Text = "닫기";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // frmPayment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(350, 418);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonPay);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.label_VersionNum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmPayment";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmPayment";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
