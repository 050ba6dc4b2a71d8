/*
 * Partial definition of a borderless, top-most 350×220 dialog, plus the private data types it
 * uses. InitializeComponent builds a header image, title and version labels, a wait-message area,
 * a countdown label and an ESC button, along with five hidden ActiveX hosts restored from saved
 * resource state. The hosts' end and error events, the button click, the timer tick, and the
 * form's Shown and KeyDown events all route into handlers on this form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalvaRel
{
    public partial class frmMSg : Form
    {
        /// <summary>
        /// Holds receipt fields as strings, with fields laid out sequentially in declaration order.
        /// </summary>
        [Serializable, StructLayout(LayoutKind.Sequential)]
        private class receiptInfo : IDisposable
        {
            public string TotAmt;
            public string VatAmt;
            public string SvcAmt;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public string IssuerName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public string BarCodeNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public string ApprovalNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public string ApprovalDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public string TradeType;
            public string Installment;
            /// <summary>
            /// Calling Clear here means every field starts as an empty string rather than null.
            /// </summary>
            public receiptInfo()
            {
                this.Clear();
            }

            public void Clear()
            {
                this.TotAmt = "";
                this.VatAmt = "";
                this.SvcAmt = "";
                this.IssuerName = "";
                this.BarCodeNumber = "";
                this.ApprovalNumber = "";
                this.ApprovalDate = "";
                this.TradeType = "";
                this.Installment = "";
            }

            #region IDisposable 멤버

            private bool disposedValue = false;

            /// <summary>
            /// Fields are cleared only on the first call, and only when disposing is true. The flag
            /// is set in every case, so any later call does nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!this.disposedValue)
                {
                    if (disposing)
                    {
                        this.Clear();
                        this.TotAmt = "";
                        this.VatAmt = "";
                        this.SvcAmt = "";
                        this.IssuerName = "";
                        this.BarCodeNumber = "";
                        this.ApprovalNumber = "";
                        this.ApprovalDate = "";
                        this.TradeType = "";
                        this.Installment = "";
                    }
                }
                this.disposedValue = true;
            }

            public void Dispose()
            {
                this.Dispose(true);
            }
            #endregion
        }

        private delegate void WorkUnitHandler();
        /// <summary>
        /// Static, so its value is shared by every instance of the form; it starts as IntPtr.Zero.
        /// </summary>
        public static IntPtr chkVisible = IntPtr.Zero;

        /// <summary>
        /// Error codes are negative, E_ECC_MSG_NONE is zero, and the success and progress kinds are
        /// positive.
        /// </summary>
        public enum EventChkCode_Msg
        {
            E_ECC_MSG_ERROR_NEED_SHOP_DOWNLOAD = -999,
            E_ECC_MSG_ERROR_NOT_CARD_TYPE = -12,
            E_ECC_MSG_ERROR_NOT_SUPPORTED_FUNCTION = -11,
            E_ECC_MSG_ERROR_RETRY_AFTER_CARD_EJECT = -10,
            E_ECC_MSG_ERROR_RETRY_AFTER_CARD_REMOVE = -9,
            E_ECC_MSG_ERROR_AGENT_UNAUTHORIZED = -8,
            E_ECC_MSG_ERROR_CARD_FALLBACK = -7,
            E_ECC_MSG_ERROR_SCR_LRC = -6,
            E_ECC_MSG_ERROR_SCR_UNAUTHORIZED = -5,
            E_ECC_MSG_ERROR_ETC = -3,
            E_ECC_MSG_ERROR_EXIT_OR_TIMEOUT = -2,
            E_ECC_MSG_ERROR_CHECK_SCR_CONN = -1,
            E_ECC_MSG_NONE = 0,
            E_ECC_MSG_SUCCESS_IC = 1,
            E_ECC_MSG_PROGRES_FALLBACK = 2,
            E_ECC_MSG_SUCCESS_FALLBACK = 3,
            E_ECC_MSG_SUCCESS_KEYIN = 4,
            E_ECC_MSG_SUCCESS_APPCARD = 5,
            E_ECC_MSG_SUCCESS_VANKEY = 6,
            E_ECC_MSG_SUCCESS_BLE = 7,
            E_ECC_MSG_SUCCESS_BARCODE = 8,
            E_ECC_MSG_SUCCESS_MEMBERSHIP = 9,
            E_ECC_MSG_SUCCESS_ZEROPAY = 10,
            E_ECC_MSG_SUCCESS_ZEROPAY_BARCODE = 11,
            E_ECC_MSG_SUCCESS_TOKEN = 12,
            E_ECC_MSG_SUCCESS_CARDBIN = 13,
            E_ECC_MSG_SUCCESS_KEYINFO = 14,
            E_ECC_MSG_SUCCESS_KEYDOWN = 15,
            E_ECC_MSG_SUCCESS_SAMSUNGPAY_KEYIN = 16,
        }

        /// <summary>
        /// E_PC_MSG_AR_FALLBACK and E_PC_MSG_IC_CIPHER share the value 5, so they compare equal,
        /// and converting 5 back to a name can yield either one.
        /// </summary>
        private enum ProgressCode_Msg
        {
            E_PC_MSG_NONE = 0,
            E_PC_MSG_RD_START_WORK = 1,
            E_PC_MSG_RQ_CONN = 2,
            E_PC_MSG_AR_CONN = 3,
            E_PC_MSG_RQ_FALLBACK = 4,
            E_PC_MSG_AR_FALLBACK = 5,
            E_PC_MSG_IC_CIPHER = 5,
            E_PC_MSG_RQ_APPROVAL = 6,
            E_PC_MSG_AR_APPROVAL = 7,
            E_PC_MSG_RD_END_WORK = 8,
            E_PC_MSG_ET = 999,
        }

        private delegate void MsgPrograss(string _strWaitMsg, string _strRespCode_04, string _strRespMsg1_40, string _strLogPrint);

        /// <summary>
        /// Each picture box and ActiveX host is wrapped in BeginInit/EndInit, so its properties and
        /// OcxState are applied as one batch. Both SCR hosts subscribe to the same pair of
        /// handlers, so those handlers can tell them apart only through the sender. The timer ticks
        /// every 1000 ms once started, but nothing here starts it. KeyPreview lets frmMSg_KeyDown
        /// see key presses before the focused control does.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMSg));
            this.buttonESC = new System.Windows.Forms.Button();
            this.labelTime = new System.Windows.Forms.Label();
            this.labelStr = new System.Windows.Forms.Label();
            this.labelWaitMsg = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.label_VersionNum = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tmDisp = new System.Windows.Forms.Timer(this.components);
            this.DravezaTITOcx1 = new AxDravezaTITOcxLib.AxDravezaTITOcx();
            this.DravezaSlgPayOcx1 = new AxDravezaSlgPayOcxLib.AxDravezaSlgPayOcx();
            this.DravezaNacfOcx1 = new AxDravezaNacfOcxLib.AxDravezaNacfOcx();
            this.DravezaSCROcx1 = new AxDravezaSCROcxLib.AxDravezaSCROcx();
            this.DravezaSCROcx2 = new AxDravezaSCROcxLib.AxDravezaSCROcx();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pictureBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaTITOcx1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSlgPayOcx1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaNacfOcx1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSCROcx1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSCROcx2)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonESC
            // 
            this.buttonESC.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonESC.BackgroundImage")));
            this.buttonESC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonESC.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.buttonESC.ForeColor = System.Drawing.Color.White;
            this.buttonESC.Location = new System.Drawing.Point(231, 175);
            this.buttonESC.Name = "buttonESC";
            this.buttonESC.Size = new System.Drawing.Size(114, 40);
            this.buttonESC.TabIndex = 1;
            this.buttonESC.UseVisualStyleBackColor = true;
            this.buttonESC.Click += new System.EventHandler(this.buttonESC_Click);
            // 
            // labelTime
            // 
            this.labelTime.Font = new System.Drawing.Font("나눔고딕", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelTime.ForeColor = System.Drawing.SystemColors.Control;
            this.labelTime.Location = new System.Drawing.Point(195, 182);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(30, 29);
            this.labelTime.TabIndex = 29;
            // 
            // labelStr
            // 
            this.labelStr.Font = new System.Drawing.Font("나눔고딕", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelStr.ForeColor = System.Drawing.SystemColors.Control;
            this.labelStr.Location = new System.Drawing.Point(11, 182);
            this.labelStr.Name = "labelStr";
            this.labelStr.Size = new System.Drawing.Size(180, 29);
            this.labelStr.TabIndex = 28;
            this.labelStr.Text = "IC카드 리딩 대기 시간 : ";
            // 
            // labelWaitMsg
            // 
            this.labelWaitMsg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
            this.labelWaitMsg.Font = new System.Drawing.Font("나눔고딕", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelWaitMsg.Location = new System.Drawing.Point(2, 100);
            this.labelWaitMsg.Name = "labelWaitMsg";
            this.labelWaitMsg.Size = new System.Drawing.Size(346, 72);
            this.labelWaitMsg.TabIndex = 27;
            this.labelWaitMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_Title
            // 
            this.label_Title.BackColor = System.Drawing.Color.Transparent;
            this.label_Title.Font = new System.Drawing.Font("나눔고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_Title.ForeColor = System.Drawing.Color.White;
            this.label_Title.Location = new System.Drawing.Point(53, 55);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(271, 18);
            this.label_Title.TabIndex = 26;
            this.label_Title.Text = "OBRENOR";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_VersionNum
            // 
            this.label_VersionNum.AutoSize = true;
            this.label_VersionNum.BackColor = System.Drawing.Color.Transparent;
            this.label_VersionNum.Font = new System.Drawing.Font("나눔고딕", 8.249999F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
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
            this.pictureBox2.TabIndex = 24;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Controls.Add(this.label_VersionNum);
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(350, 37);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 23;
            this.pictureBox1.TabStop = false;
            // 
            // tmDisp
            // 
            this.tmDisp.Interval = 1000;
            this.tmDisp.Tick += new System.EventHandler(this.tmDisp_Tick);
            // 
            // DravezaTITOcx1
            // 
            this.DravezaTITOcx1.Enabled = true;
            this.DravezaTITOcx1.Location = new System.Drawing.Point(245, 60);
            this.DravezaTITOcx1.Name = "DravezaTITOcx1";
            this.DravezaTITOcx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaTITOcx1.OcxState")));
            this.DravezaTITOcx1.Size = new System.Drawing.Size(100, 24);
            this.DravezaTITOcx1.TabIndex = 37;
            this.DravezaTITOcx1.Visible = false;
            this.DravezaTITOcx1.OnDravezaTITEnd += new System.EventHandler(this.DravezaTITOcx1_OnDravezaTITEnd);
            // 
            // DravezaSlgPayOcx1
            // 
            this.DravezaSlgPayOcx1.Enabled = true;
            this.DravezaSlgPayOcx1.Location = new System.Drawing.Point(245, 39);
            this.DravezaSlgPayOcx1.Name = "DravezaSlgPayOcx1";
            this.DravezaSlgPayOcx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaSlgPayOcx1.OcxState")));
            this.DravezaSlgPayOcx1.Size = new System.Drawing.Size(100, 18);
            this.DravezaSlgPayOcx1.TabIndex = 38;
            this.DravezaSlgPayOcx1.Visible = false;
            this.DravezaSlgPayOcx1.OnSlgPayEnd += new System.EventHandler(this.DravezaSlgPayOcx1_OnSlgPayEnd);
            // 
            // DravezaNacfOcx1
            // 
            this.DravezaNacfOcx1.Enabled = true;
            this.DravezaNacfOcx1.Location = new System.Drawing.Point(160, 60);
            this.DravezaNacfOcx1.Name = "DravezaNacfOcx1";
            this.DravezaNacfOcx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaNacfOcx1.OcxState")));
            this.DravezaNacfOcx1.Size = new System.Drawing.Size(82, 24);
            this.DravezaNacfOcx1.TabIndex = 39;
            this.DravezaNacfOcx1.Visible = false;
            // 
            // DravezaSCROcx1
            // 
            this.DravezaSCROcx1.Enabled = true;
            this.DravezaSCROcx1.Location = new System.Drawing.Point(160, 39);
            this.DravezaSCROcx1.Name = "DravezaSCROcx1";
            this.DravezaSCROcx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaSCROcx1.OcxState")));
            this.DravezaSCROcx1.Size = new System.Drawing.Size(82, 18);
            this.DravezaSCROcx1.TabIndex = 40;
            this.DravezaSCROcx1.Visible = false;
            this.DravezaSCROcx1.OnSCREnd += new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx1.OnSCRError += new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
            // 
            // DravezaSCROcx2
            // 
            this.DravezaSCROcx2.Enabled = true;
            this.DravezaSCROcx2.Location = new System.Drawing.Point(160, 79);
            this.DravezaSCROcx2.Name = "DravezaSCROcx2";
            this.DravezaSCROcx2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("DravezaSCROcx2.OcxState")));
            this.DravezaSCROcx2.Size = new System.Drawing.Size(82, 18);
            this.DravezaSCROcx2.TabIndex = 41;
            this.DravezaSCROcx2.Visible = false;
            this.DravezaSCROcx2.OnSCREnd += new System.EventHandler(this.DravezaSCROcx1_OnSCREnd);
            this.DravezaSCROcx2.OnSCRError += new System.EventHandler(this.DravezaSCROcx1_OnSCRError);
            // 
            // frmMSg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(134)))), ((int)(((byte)(206)))));
            this.ClientSize = new System.Drawing.Size(350, 220);
            this.Controls.Add(this.DravezaSCROcx2);
            this.Controls.Add(this.DravezaSCROcx1);
            this.Controls.Add(this.DravezaNacfOcx1);
            this.Controls.Add(this.DravezaSlgPayOcx1);
            this.Controls.Add(this.DravezaTITOcx1);
            this.Controls.Add(this.buttonESC);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.labelStr);
            this.Controls.Add(this.labelWaitMsg);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmMSg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMSg";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.frmMSg_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMSg_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pictureBox1.ResumeLayout(false);
            this.pictureBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaTITOcx1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSlgPayOcx1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaNacfOcx1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSCROcx1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DravezaSCROcx2)).EndInit();
            this.ResumeLayout(false);

        }
        
    }
}
