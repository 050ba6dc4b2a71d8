namespace GalvaRel
{
    partial class DravezaAgent
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DravezaAgent));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label_Title = new System.Windows.Forms.Label();
            this.button_Back = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_Aomunt = new System.Windows.Forms.TextBox();
            this.textBox_Vat = new System.Windows.Forms.TextBox();
            this.textBox_Tip = new System.Windows.Forms.TextBox();
            this.textBox_Monthly = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonManualSend = new System.Windows.Forms.Button();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemPayment = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShow = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemCommerSet = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemDeviceSet = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSetUI = new System.Windows.Forms.ToolStripMenuItem();
            this.옵션설정ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemMVIInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tMS실행ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemPopExit = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pictureBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Controls.Add(this.label_VersionNum);
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(350, 37);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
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
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(14, 43);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(33, 41);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 1;
            this.pictureBox2.TabStop = false;
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.BackColor = System.Drawing.Color.Transparent;
            this.label_Title.Font = new System.Drawing.Font("나눔고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_Title.ForeColor = System.Drawing.Color.White;
            this.label_Title.Location = new System.Drawing.Point(53, 55);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(84, 19);
            this.label_Title.TabIndex = 3;
            this.label_Title.Text = "DRAVEZA-NAGT";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button_Back
            // 
            this.button_Back.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button_Back.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Back.BackgroundImage")));
            this.button_Back.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_Back.Location = new System.Drawing.Point(200, 233);
            this.button_Back.Name = "button_Back";
            this.button_Back.Size = new System.Drawing.Size(142, 49);
            this.button_Back.TabIndex = 6;
            this.button_Back.UseVisualStyleBackColor = true;
            this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label1.Location = new System.Drawing.Point(14, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "결제금액";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Location = new System.Drawing.Point(187, 9);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(150, 115);
            this.pictureBox3.TabIndex = 1;
            this.pictureBox3.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label2.Location = new System.Drawing.Point(14, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "부가세액";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label3.Location = new System.Drawing.Point(14, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 14);
            this.label3.TabIndex = 3;
            this.label3.Text = "봉사료";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label4.Location = new System.Drawing.Point(14, 107);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(51, 14);
            this.label4.TabIndex = 4;
            this.label4.Text = "할부개월";
            // 
            // textBox_Aomunt
            // 
            this.textBox_Aomunt.Location = new System.Drawing.Point(84, 8);
            this.textBox_Aomunt.Name = "textBox_Aomunt";
            this.textBox_Aomunt.Size = new System.Drawing.Size(94, 21);
            this.textBox_Aomunt.TabIndex = 1;
            // 
            // textBox_Vat
            // 
            this.textBox_Vat.Location = new System.Drawing.Point(84, 39);
            this.textBox_Vat.Name = "textBox_Vat";
            this.textBox_Vat.Size = new System.Drawing.Size(94, 21);
            this.textBox_Vat.TabIndex = 2;
            // 
            // textBox_Tip
            // 
            this.textBox_Tip.Location = new System.Drawing.Point(84, 70);
            this.textBox_Tip.Name = "textBox_Tip";
            this.textBox_Tip.Size = new System.Drawing.Size(94, 21);
            this.textBox_Tip.TabIndex = 3;
            // 
            // textBox_Monthly
            // 
            this.textBox_Monthly.Location = new System.Drawing.Point(84, 102);
            this.textBox_Monthly.Name = "textBox_Monthly";
            this.textBox_Monthly.Size = new System.Drawing.Size(94, 21);
            this.textBox_Monthly.TabIndex = 4;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.panel1.Controls.Add(this.textBox_Monthly);
            this.panel1.Controls.Add(this.textBox_Tip);
            this.panel1.Controls.Add(this.textBox_Vat);
            this.panel1.Controls.Add(this.textBox_Aomunt);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.pictureBox3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(0, 94);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(350, 131);
            this.panel1.TabIndex = 1;
            // 
            // buttonManualSend
            // 
            this.buttonManualSend.Font = new System.Drawing.Font("나눔고딕", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.buttonManualSend.Location = new System.Drawing.Point(2, 255);
            this.buttonManualSend.Name = "buttonManualSend";
            this.buttonManualSend.Size = new System.Drawing.Size(88, 27);
            this.buttonManualSend.TabIndex = 5;
            this.buttonManualSend.Text = "ManualSend";
            this.buttonManualSend.UseVisualStyleBackColor = true;
            this.buttonManualSend.Visible = false;
            this.buttonManualSend.Click += new System.EventHandler(this.buttonManualSend_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "DRAVEZA-NAGT";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemPayment,
            this.toolStripMenuItemShow,
            this.ToolStripMenuItemCommerSet,
            this.ToolStripMenuItemDeviceSet,
            this.ToolStripMenuItemSetUI,
            this.옵션설정ToolStripMenuItem,
            this.toolStripMenuItemMVIInfo,
            this.toolStripSeparator1,
            this.ToolStripMenuItemAbout,
            this.tMS실행ToolStripMenuItem,
            this.ToolStripMenuItemPopExit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(156, 230);
            // 
            // toolStripMenuItemPayment
            // 
            this.toolStripMenuItemPayment.Name = "toolStripMenuItemPayment";
            this.toolStripMenuItemPayment.Size = new System.Drawing.Size(155, 22);
            this.toolStripMenuItemPayment.Text = "Payment";
            this.toolStripMenuItemPayment.Click += new System.EventHandler(this.toolStripMenuItemPayment_Click);
            // 
            // toolStripMenuItemShow
            // 
            this.toolStripMenuItemShow.Name = "toolStripMenuItemShow";
            this.toolStripMenuItemShow.Size = new System.Drawing.Size(155, 22);
            this.toolStripMenuItemShow.Text = "모니터링";
            this.toolStripMenuItemShow.Click += new System.EventHandler(this.toolStripMenuItemShow_Click);
            // 
            // ToolStripMenuItemCommerSet
            // 
            this.ToolStripMenuItemCommerSet.Name = "ToolStripMenuItemCommerSet";
            this.ToolStripMenuItemCommerSet.Size = new System.Drawing.Size(155, 22);
            this.ToolStripMenuItemCommerSet.Text = "가맹점정보";
            this.ToolStripMenuItemCommerSet.Visible = false;
            this.ToolStripMenuItemCommerSet.Click += new System.EventHandler(this.ToolStripMenuItemCommerSet_Click);
            // 
            // ToolStripMenuItemDeviceSet
            // 
            this.ToolStripMenuItemDeviceSet.Name = "ToolStripMenuItemDeviceSet";
            this.ToolStripMenuItemDeviceSet.Size = new System.Drawing.Size(155, 22);
            this.ToolStripMenuItemDeviceSet.Text = "장치설정";
            this.ToolStripMenuItemDeviceSet.Visible = false;
            this.ToolStripMenuItemDeviceSet.Click += new System.EventHandler(this.ToolStripMenuItemDeviceSet_Click);
            // 
            // ToolStripMenuItemSetUI
            // 
            this.ToolStripMenuItemSetUI.Name = "ToolStripMenuItemSetUI";
            this.ToolStripMenuItemSetUI.Size = new System.Drawing.Size(155, 22);
            this.ToolStripMenuItemSetUI.Text = "기타설정";
            this.ToolStripMenuItemSetUI.Visible = false;
            this.ToolStripMenuItemSetUI.Click += new System.EventHandler(this.ToolStripMenuItemSetUI_Click);
            // 
            // 옵션설정ToolStripMenuItem
            // 
            this.옵션설정ToolStripMenuItem.Name = "옵션설정ToolStripMenuItem";
            this.옵션설정ToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.옵션설정ToolStripMenuItem.Text = "옵션";
            this.옵션설정ToolStripMenuItem.Click += new System.EventHandler(this.옵션설정ToolStripMenuItem_Click);
            // 
            // toolStripMenuItemMVIInfo
            // 
            this.toolStripMenuItemMVIInfo.Name = "toolStripMenuItemMVIInfo";
            this.toolStripMenuItemMVIInfo.Size = new System.Drawing.Size(155, 22);
            this.toolStripMenuItemMVIInfo.Text = "MVI 설정";
            this.toolStripMenuItemMVIInfo.Visible = false;
            this.toolStripMenuItemMVIInfo.Click += new System.EventHandler(this.toolStripMenuItemMVIInfo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(152, 6);
            // 
            // ToolStripMenuItemAbout
            // 
            this.ToolStripMenuItemAbout.Name = "ToolStripMenuItemAbout";
            this.ToolStripMenuItemAbout.Size = new System.Drawing.Size(155, 22);
            this.ToolStripMenuItemAbout.Text = "DRAVEZA Agent 정보";
            this.ToolStripMenuItemAbout.Click += new System.EventHandler(this.ToolStripMenuItemAbout_Click);
            // 
            // tMS실행ToolStripMenuItem
            // 
            this.tMS실행ToolStripMenuItem.Name = "tMS실행ToolStripMenuItem";
            this.tMS실행ToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.tMS실행ToolStripMenuItem.Text = "업데이트 실행";
            this.tMS실행ToolStripMenuItem.Click += new System.EventHandler(this.tMS실행ToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemPopExit
            // 
            this.ToolStripMenuItemPopExit.Name = "ToolStripMenuItemPopExit";
            this.ToolStripMenuItemPopExit.Size = new System.Drawing.Size(155, 22);
            this.ToolStripMenuItemPopExit.Text = "종료";
            this.ToolStripMenuItemPopExit.Click += new System.EventHandler(this.ToolStripMenuItemPopExit_Click);
            // 
            // DravezaAgent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.ClientSize = new System.Drawing.Size(350, 285);
            this.Controls.Add(this.buttonManualSend);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button_Back);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "DravezaAgent";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DRAVEZA-NAGT DravezaNAGT";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DravezaAgent_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DravezaAgent_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pictureBox1.ResumeLayout(false);
            this.pictureBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label_VersionNum;
        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Button button_Back;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_Aomunt;
        private System.Windows.Forms.TextBox textBox_Vat;
        private System.Windows.Forms.TextBox textBox_Tip;
        private System.Windows.Forms.TextBox textBox_Monthly;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonManualSend;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPayment;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShow;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCommerSet;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemDeviceSet;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSetUI;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemAbout;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemPopExit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMVIInfo;
        private System.Windows.Forms.ToolStripMenuItem tMS실행ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 옵션설정ToolStripMenuItem;
    }
}
