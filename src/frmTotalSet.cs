/*
 * A borderless settings dialog whose three panels are switched by three tab buttons. OnLoad
 * reloads merchant info for the current terminal number and opens the panel chosen through
 * ShowDialog(view). The merchant panel downloads merchant data, copies it into ComMod.commerInfo
 * and ComMod.Instance, and writes it at once with CommerInfo_Save and ini_Save. The device and
 * other panels are built by AddField, which records one save action per field in m_SaveList. The
 * save button runs every action and then ini_Save. The static m_bShown is true from OnLoad until
 * OnClosed.
 */
namespace GalvaRel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 설정 창. 가맹점정보(가맹점 다운로드), 장치설정(포트/속도/대기시간), 기타설정(그 밖의 AgndInfo.ini 옵션).
    /// 다운로드는 CommerInfo_Save 와 ini_Save 로, 저장 버튼은 ini_Save 로 남기며 다음 시작의 Load_Ini 가 다시 읽는다.
    /// </summary>
    public class frmTotalSet : Form
    {
        /// <summary>
        /// Each value equals an index into buttonView and panelView, and SetView and
        /// buttonView_Click depend on that order.
        /// </summary>
        public enum OptionViewType
        {
            OVT_COMMER_SET = 0,
            OVT_DEVICE_SET = 1,
            OVT_ETC_SET = 2,
        }

        /// <summary>
        /// 창이 열려 있는 동안 true (트레이 메뉴 중복 실행 방지)
        /// </summary>
        private static bool m_bShown = false;
        private OptionViewType m_eView = OptionViewType.OVT_COMMER_SET;
        /// <summary>
        /// 장치/기타 설정 항목마다 화면 값을 ComMod 로 옮기는 동작
        /// </summary>
        private List<Action> m_SaveList = new List<Action>();

        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Button[] buttonView;
        private System.Windows.Forms.Panel[] panelView;
        private System.Windows.Forms.TextBox textBox_CommNo;
        private System.Windows.Forms.TextBox textBox_SerialNo;
        private System.Windows.Forms.TextBox textBox_TermPass;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Label labelCommerInfo;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonClose;

        public frmTotalSet()
        {
            InitializeComponent();
        }

        public static bool IsAlreadyShown()
        {
            return m_bShown;
        }

        public DialogResult ShowDialog(OptionViewType view)
        {
            // The view is set before the base ShowDialog so OnLoad's SetView opens on it. A fresh
            // form shown with the plain ShowDialog opens the merchant panel.
            m_eView = view;
            return ShowDialog();
        }

        protected override void OnLoad(EventArgs e)
        {
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}", "frmTotalSet OnLoad() ", m_eView.ToString()), readLogType.STAT);
            m_bShown = true;
            label_VersionNum.Text = Util.GetVarsionString();
            // Merchant info is loaded for the stored terminal number before ShowCommerInfo reads
            // ComMod.commerInfo. The chip maker stays blank until a download supplies it.
            ComMod.Instance.CommerInfo_Load(ComMod.Instance.gTerminalNo);
            ShowCommerInfo("");
            SetView(m_eView);
            Util.SetFormColor(this);
            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            m_bShown = false;
            base.OnClosed(e);
        }

        private void SetView(OptionViewType view)
        {
            m_eView = view;
            for (int i = 0; i < panelView.Length; i++)
            {
                // Exactly one panel is visible, the one whose index equals the enum value.
                panelView[i].Visible = (i == (int)view);
            }
            label_Title.Text = buttonView[(int)view].Text;
            // The merchant panel saves through its download button, so the save button shows only
            // on the other two panels.
            buttonSave.Visible = !view.Equals(OptionViewType.OVT_COMMER_SET);
        }

        private void buttonView_Click(object sender, EventArgs e)
        {
            // IndexOf finds which tab button raised the click, and that index maps straight onto
            // the enum.
            SetView((OptionViewType)Array.IndexOf(buttonView, sender));
        }

        private void ShowCommerInfo(string sChipName)
        {
            labelCommerInfo.Text = string.Format("단말기번호 : {0}{5}상호 : {1}{5}주소 : {2}{5}전화번호 : {3}{5}칩제조사 : {4}",
                ComMod.Instance.gTerminalNo, ComMod.commerInfo.MerchantName, ComMod.commerInfo.MerchantAddress,
                ComMod.commerInfo.TelephoneNumber, sChipName, Environment.NewLine);
        }

        /// <summary>
        /// 가맹점 다운로드 : 사업자번호, 시리얼번호, 단말기 비밀번호로 POS 다운로드 서버에서 가맹점 정보를 받는다.
        /// </summary>
        private void buttonDown_Click(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("가맹점 다운로드", readLogType.STAT);
            byte[] bytBuffer = new byte[4096];

            ComMod.commerInfo.CommNo = textBox_CommNo.Text.Trim();
            ComMod.commerInfo.SerialNo = textBox_SerialNo.Text.Trim();
            ComMod.commerInfo.TermPass = textBox_TermPass.Text.Trim();
            ComMod.commerInfo.AgencyCode = ComMod.Instance.gMviCode.Trim();

            // The reply is written into bytBuffer (4096 bytes, passed by ref). Each field is then
            // taken out of it by key with Agent_Download_Split.
            VanMod.Mvi_Agent_Download(ComMod.Instance.SERVER_IP_POSDOWN, ComMod.Instance.SERVER_PORT_POSDOWN, ComMod.commerInfo.CommNo,
                ComMod.commerInfo.SerialNo, ComMod.commerInfo.TermPass, "01", Util.GetVarsionString(),
                Util.StringFormat("{0}{1}", ComMod.commerInfo.AgencyCode, " "), ref bytBuffer);

            string sTerminalNo = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_CATID).Trim();
            // An empty terminal ID means failure. In that case nothing is saved, and commerInfo
            // keeps only the typed number, serial, password and agency code.
            if (sTerminalNo.Equals(string.Empty))
            {
                // STX 001 : 서버 오류 메시지
                string sMsg = Util.Agent_Download_Split(bytBuffer, new byte[] { 0x02, 0x30, 0x30, 0x31 }).Trim();
                VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}", "가맹점 다운로드 실패 : ", sMsg), readLogType.FAIL);
                MessageBox.Show(sMsg.Equals(string.Empty) ? "가맹점 다운로드 실패 (서버 연결 확인 요망)" : sMsg, "DRAVEZA-NAGT");
                return;
            }

            ComMod.commerInfo.TID = sTerminalNo;
            ComMod.commerInfo.WK = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_WK).Trim();
            ComMod.commerInfo.MerchantName = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_NAME).Trim();
            ComMod.commerInfo.MerchantAddress = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_ADDRESS).Trim();
            ComMod.commerInfo.TelephoneNumber = Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_PHONE).Trim();

            // ComMod.Instance values change only after a successful download, so the ini_Save
            // below writes the new terminal number and login values.
            ComMod.Instance.gTerminalNo = sTerminalNo;
            ComMod.Instance.gCommNo = ComMod.commerInfo.CommNo;
            ComMod.Instance.gSerialNo = ComMod.commerInfo.SerialNo;
            ComMod.Instance.gTermPass = ComMod.commerInfo.TermPass;

            // Saved under the new terminal number, which OnLoad passes to CommerInfo_Load the next
            // time the form opens.
            ComMod.Instance.CommerInfo_Save(sTerminalNo);
            ComMod.Instance.ini_Save();

            ShowCommerInfo(Util.Agent_Download_Split(bytBuffer, ComMod.KEY_STOREDOWN_CHIPNAME).Trim());
            VanMod.call_agent_log_print_rtn(Util.StringFormat("{0}{1}", "가맹점 다운로드 완료 : ", sTerminalNo), readLogType.STAT);
            MessageBox.Show("가맹점 다운로드 완료", "DRAVEZA-NAGT");
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            VanMod.call_agent_log_print_rtn("설정 저장", readLogType.STAT);
            // Every AddField entry is copied into ComMod, including entries on panels not
            // currently shown, so all device and other settings are written together.
            foreach (Action save in m_SaveList)
            {
                save();
            }
            ComMod.Instance.ini_Save();
            this.Close();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private TextBox AddTextRow(Panel panel, string caption, string value)
        {
            TextBox textBox = new TextBox() { Text = value };
            AddRow(panel, caption, textBox);
            return textBox;
        }

        /// <summary>
        /// 설정 항목 한 줄 (라벨 + 입력칸)을 panel 의 다음 줄에 놓는다.
        /// </summary>
        private void AddRow(Panel panel, string caption, Control control)
        {
            // Each row adds a label and a control, so Controls.Count / 2 is the row number.
            // Example: the third row on a panel sits at y = 10 + 27*2 = 64.
            int y = 10 + 27 * (panel.Controls.Count / 2);
            panel.Controls.Add(new Label() { Text = caption, Location = new Point(14, y + 3), AutoSize = true });
            control.Location = new Point(150, y);
            control.Size = new Size(170, 21);
            // TabIndex takes the count after the label is added (1, 3, 5, ...), which keeps the
            // tab order by row.
            control.TabIndex = panel.Controls.Count;
            panel.Controls.Add(control);
        }

        /// <summary>
        /// 설정 항목 : items 가 있으면 콤보, 없으면 텍스트박스. 저장 시 save 로 값을 ComMod 에 넣는다.
        /// </summary>
        private void AddField(Panel panel, string caption, string value, Action<string> save, params string[] items)
        {
            Control control;
            // A non-empty items list makes a combo box. Its DropDownStyle stays at the editable
            // default, so a value outside the list can still be typed and is saved as typed.
            if (items.Length > 0)
            {
                ComboBox comboBox = new ComboBox();
                comboBox.Items.AddRange(items);
                AddRow(panel, caption, comboBox);
                control = comboBox;
            }
            else
            {
                control = AddTextRow(panel, caption, value);
            }
            // Text is set the same way for both kinds, so a combo shows the current value even
            // when it is not among its items.
            control.Text = value;
            // The lambda captures this control, so each action reads its own field's trimmed text
            // at save time, not the value from when the form was built.
            m_SaveList.Add(() => save(control.Text.Trim()));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Button button in this.buttonView)
                {
                    button.Click -= new System.EventHandler(this.buttonView_Click);
                }
                this.buttonDown.Click -= new System.EventHandler(this.buttonDown_Click);
                this.buttonSave.Click -= new System.EventHandler(this.buttonSave_Click);
                this.buttonClose.Click -= new System.EventHandler(this.buttonClose_Click);
                m_SaveList.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs from the constructor, so every field shows the ComMod values as they were when the
        /// form was created. Settings stored as bool show "Y" or "N", and on save only the text "Y"
        /// gives true.
        /// </summary>
        private void InitializeComponent()
        {
            ComMod m = ComMod.Instance;
            Font font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            string[] YN01 = new string[] { "1", "0" };
            string[] YNYN = new string[] { "Y", "N" };

            this.label_VersionNum = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.buttonView = new System.Windows.Forms.Button[] { new Button() { Text = "가맹점정보" }, new Button() { Text = "장치설정" }, new Button() { Text = "기타설정" } };
            this.panelView = new System.Windows.Forms.Panel[] { new Panel(), new Panel(), new Panel() };
            this.buttonDown = new System.Windows.Forms.Button();
            this.labelCommerInfo = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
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
            this.label_Title.Text = "설정";
            // 
            // buttonView / panelView : 가맹점정보, 장치설정, 기타설정
            // 
            for (int i = 0; i < this.panelView.Length; i++)
            {
                this.buttonView[i].Font = font;
                this.buttonView[i].Location = new System.Drawing.Point(3 + 115 * i, 75);
                this.buttonView[i].Size = new System.Drawing.Size(114, 28);
                this.buttonView[i].UseVisualStyleBackColor = true;
                this.buttonView[i].Click += new System.EventHandler(this.buttonView_Click);
                this.panelView[i].AutoScroll = true;
                this.panelView[i].BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
                this.panelView[i].Font = font;
                this.panelView[i].Location = new System.Drawing.Point(0, 106);
                this.panelView[i].Size = new System.Drawing.Size(350, 300);
                this.Controls.Add(this.buttonView[i]);
                this.Controls.Add(this.panelView[i]);
            }
            // 
            // 가맹점정보
            // 
            this.textBox_CommNo = AddTextRow(this.panelView[0], "사업자번호", m.gCommNo);
            this.textBox_SerialNo = AddTextRow(this.panelView[0], "시리얼번호", m.gSerialNo);
            this.textBox_TermPass = AddTextRow(this.panelView[0], "단말기 비밀번호", m.gTermPass);
            this.textBox_TermPass.UseSystemPasswordChar = true;
            this.buttonDown.Location = new System.Drawing.Point(150, 92);
            this.buttonDown.Size = new System.Drawing.Size(170, 30);
            this.buttonDown.Text = "가맹점 다운로드";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            this.labelCommerInfo.Location = new System.Drawing.Point(14, 132);
            this.labelCommerInfo.Size = new System.Drawing.Size(320, 150);
            this.panelView[0].Controls.Add(this.buttonDown);
            this.panelView[0].Controls.Add(this.labelCommerInfo);
            // 
            // 장치설정
            // 
            AddField(this.panelView[1], "리더기 포트", m.gReaderPort, v => m.gReaderPort = v);
            AddField(this.panelView[1], "리더기 속도", m.gReaderSpeed, v => m.gReaderSpeed = v, "115200", "57600", "38400", "19200", "9600");
            AddField(this.panelView[1], "서명패드 포트", m.gSignPadPort, v => m.gSignPadPort = v);
            AddField(this.panelView[1], "서명패드 속도", m.gSignPadSpeed, v => m.gSignPadSpeed = v, "115200", "57600", "38400", "19200", "9600");
            AddField(this.panelView[1], "프린터 포트", m.gPrinterPort, v => m.gPrinterPort = v);
            AddField(this.panelView[1], "프린터 속도", m.gPrinterSpeed, v => m.gPrinterSpeed = v, "115200", "57600", "38400", "19200", "9600");
            AddField(this.panelView[1], "BLE 포트", m.gBLEPort, v => m.gBLEPort = v);
            AddField(this.panelView[1], "BLE 속도", m.gBLESpeed, v => m.gBLESpeed = v, "115200", "57600", "38400", "19200", "9600");
            AddField(this.panelView[1], "IC 대기시간(초)", m.gIcDelayTime, v => m.gIcDelayTime = v);
            AddField(this.panelView[1], "MSR 대기시간(초)", m.gMsrDelayTime, v => m.gMsrDelayTime = v);
            // 
            // 기타설정
            // 
            AddField(this.panelView[2], "무서명(NoCVM)", m.gChkNoCVM, v => m.gChkNoCVM = v, YN01);
            AddField(this.panelView[2], "무서명 금액", m.gAmtNoCVM, v => m.gAmtNoCVM = v);
            AddField(this.panelView[2], "리더기 UI", m.gChkReaderUI, v => m.gChkReaderUI = v, YN01);
            AddField(this.panelView[2], "서명 UI", m.gChkSignUI, v => m.gChkSignUI = v, YN01);
            AddField(this.panelView[2], "Fallback", m.gChkFallback, v => m.gChkFallback = v, YN01);
            AddField(this.panelView[2], "카드 메시지 변환", m.gChkCardMsg, v => m.gChkCardMsg = v, YN01);
            AddField(this.panelView[2], "IC 메시지", m.gICMsg, v => m.gICMsg = v);
            AddField(this.panelView[2], "Fallback 메시지", m.gFallbackMsg, v => m.gFallbackMsg = v);
            AddField(this.panelView[2], "2nd 체크", m.g2ndChkYN, v => m.g2ndChkYN = v, YNYN);
            AddField(this.panelView[2], "서명 메시지 변환", m.gChkSignMsg, v => m.gChkSignMsg = v, YN01);
            AddField(this.panelView[2], "서명 메시지1", m.gSignMsg1, v => m.gSignMsg1 = v);
            AddField(this.panelView[2], "서명 메시지2", m.gSignMsg2, v => m.gSignMsg2 = v);
            AddField(this.panelView[2], "서명 메시지3", m.gSignMsg3, v => m.gSignMsg3 = v);
            AddField(this.panelView[2], "서명 메시지4", m.gSignMsg4, v => m.gSignMsg4 = v);
            AddField(this.panelView[2], "응답코드 변환", m.gChkReplyCodeConvert, v => m.gChkReplyCodeConvert = v, YN01);
            AddField(this.panelView[2], "발급사코드 변환", m.gChkIssuerCodeConvert, v => m.gChkIssuerCodeConvert = v, YN01);
            AddField(this.panelView[2], "ESC 후킹", m.gHookYN, v => m.gHookYN = v, YN01);
            AddField(this.panelView[2], "자동 실행", m.gAutoStart, v => m.gAutoStart = v, YN01);
            AddField(this.panelView[2], "BLE 사용", m.gBLEChk, v => m.gBLEChk = v, YN01);
            AddField(this.panelView[2], "BLE 영수증", m.gBLEReceipt, v => m.gBLEReceipt = v, YN01);
            AddField(this.panelView[2], "BLE 패드(전자식)", m.gBLEDongleTypeYn, v => m.gBLEDongleTypeYn = v, YNYN);
            AddField(this.panelView[2], "테스트 모드", m.TestMode ? "Y" : "N", v => m.TestMode = v.Equals("Y"), YNYN);
            AddField(this.panelView[2], "비동기 소켓", m.SocketAsync ? "Y" : "N", v => m.SocketAsync = v.Equals("Y"), YNYN);
            AddField(this.panelView[2], "TMS 자동 실행", m.TMSAutoStart ? "Y" : "N", v => m.TMSAutoStart = v.Equals("Y"), YNYN);
            // 
            // buttonSave
            // 
            this.buttonSave.Font = font;
            this.buttonSave.Location = new System.Drawing.Point(118, 412);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(114, 36);
            this.buttonSave.Text = "저장";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Font = font;
            this.buttonClose.Location = new System.Drawing.Point(233, 412);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(114, 36);
            this.buttonClose.Text = "닫기";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // frmTotalSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(350, 454);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.label_VersionNum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmTotalSet";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmTotalSet";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
