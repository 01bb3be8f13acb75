/*
 * Login dialog of the print server's PCMOPENWND/WNA/WPD/WPA messages. It shows the job's
 * application name and counts down the given seconds; when they run out it closes as cancelled.
 * The advanced dialog asks for account and password; the plain one only confirms the job. The
 * Listener reads Cancel, Save, InputAccount, InputPassword (encrypted) and LastSeconds after it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MLanguage;

namespace PrintLogin
{
    public class Form1 : Form
    {
        #region "宣告"
        /// <summary>
        /// Starts true, so closing by timeout, the Cancel button or the title bar reports a
        /// cancelled login; only btnOK_Click clears it.
        /// </summary>
        public bool Cancel = true;
        public bool Save;
        public string InputAccount = "";
        public string InputPassword = "";
        public int LastSeconds;
        private string AppName;
        #endregion

        /// <summary>
        /// Plain dialog: advanced is false, so the account, password and Save controls stay hidden.
        /// </summary>
        public Form1(int seconds, string cancelSpooler, string appName)
            : this(seconds, cancelSpooler, appName, false)
        {
        }

        public Form1(int seconds, string cancelSpooler, string appName, bool advanced)
        {
            // Must run first, because every control field is null until it does.
            InitializeComponent();

            LastSeconds = seconds;
            AppName = appName;
            // 換登入原因：非 "0" 時說明需重新登入
            lblReason.Visible = (cancelSpooler != "0");
            // 一般視窗不顯示帳號、密碼輸入窗
            lblAccount.Visible = txtAccount.Visible = advanced;
            lblPassword.Visible = txtPassword.Visible = advanced;
            chkSave.Visible = advanced;

            // Lang runs after LastSeconds and AppName are set because it formats both into labels;
            // the timer starts last.
            Lang();
            tmrCountdown.Start();
        }

        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            // Decrements before displaying: with seconds 30, the first tick after one second shows
            // 29, and the thirtieth tick reaches 0 and closes the form. A start of 0 or less
            // closes the form on the first tick.
            LastSeconds--;
            lblSeconds.Text = String.Format(MLang.GetIDString("Msg06"), LastSeconds);
            if (LastSeconds <= 0)
            {
                tmrCountdown.Stop();
                // Close leaves Cancel true, so the caller sees a cancelled login.
                Close();
            }
        }

        /// <summary>
        /// btnOK's DialogResult is OK, so the form closes after this handler returns; the result
        /// fields are filled here before that happens.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            tmrCountdown.Stop();
            Cancel = false;
            Save = chkSave.Checked;
            // Only the account is trimmed. In the plain dialog the hidden boxes are empty, so
            // InputPassword holds the encryption of an empty string, not an empty string.
            InputAccount = txtAccount.Text.Trim();
            InputPassword = Global.EncryptText(txtPassword.Text);
        }

        #region "語言設定"
        /// <summary>
        /// Each Tag holds a language ID for MLang; a control left without a Tag would throw here.
        /// </summary>
        private void Lang()
        {
            lblAccount.Text = MLang.GetIDString(lblAccount.Tag.ToString());
            lblPassword.Text = MLang.GetIDString(lblPassword.Tag.ToString());
            chkSave.Text = MLang.GetIDString(chkSave.Tag.ToString());
            lblReason.Text = MLang.GetIDString(lblReason.Tag.ToString());
            btnOK.Text = MLang.GetIDString(btnOK.Tag.ToString());
            btnCancel.Text = MLang.GetIDString(btnCancel.Tag.ToString());
            lblAppName.Text = String.Format(MLang.GetIDString("Msg05"), AppName);
            lblSeconds.Text = String.Format(MLang.GetIDString("Msg06"), LastSeconds);
            Text = MainForm.MainFormTitle;
        }
        #endregion

        #region "元件"
        private IContainer components = null;
        private Label lblAppName;
        private Label lblReason;
        private Label lblAccount;
        private TextBox txtAccount;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkSave;
        private Label lblSeconds;
        private Button btnOK;
        private Button btnCancel;
        private Timer tmrCountdown;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblAppName = new System.Windows.Forms.Label();
            this.lblReason = new System.Windows.Forms.Label();
            this.lblAccount = new System.Windows.Forms.Label();
            this.txtAccount = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkSave = new System.Windows.Forms.CheckBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrCountdown = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblAppName
            // 
            this.lblAppName.AutoEllipsis = true;
            this.lblAppName.Location = new System.Drawing.Point(12, 12);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(280, 16);
            // 
            // lblReason
            // 
            this.lblReason.ForeColor = System.Drawing.Color.Red;
            this.lblReason.Location = new System.Drawing.Point(12, 32);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(280, 16);
            this.lblReason.Tag = "Msg07";
            // 
            // lblAccount
            // 
            this.lblAccount.Location = new System.Drawing.Point(12, 58);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(70, 16);
            this.lblAccount.Tag = "Account";
            // 
            // txtAccount
            // 
            this.txtAccount.Location = new System.Drawing.Point(88, 55);
            this.txtAccount.MaxLength = 200;
            this.txtAccount.Name = "txtAccount";
            this.txtAccount.Size = new System.Drawing.Size(200, 22);
            this.txtAccount.TabIndex = 0;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 86);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(70, 16);
            this.lblPassword.Tag = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(88, 83);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(200, 22);
            this.txtPassword.TabIndex = 1;
            // 
            // chkSave
            // 
            this.chkSave.AutoSize = true;
            this.chkSave.Location = new System.Drawing.Point(88, 111);
            this.chkSave.Name = "chkSave";
            this.chkSave.TabIndex = 2;
            this.chkSave.Tag = "Msg14";
            this.chkSave.UseVisualStyleBackColor = true;
            // 
            // lblSeconds
            // 
            this.lblSeconds.Location = new System.Drawing.Point(12, 140);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(280, 16);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(136, 164);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Tag = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(217, 164);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Tag = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tmrCountdown
            // 
            this.tmrCountdown.Interval = 1000;
            this.tmrCountdown.Tick += new System.EventHandler(this.tmrCountdown_Tick);
            // 
            // Form1
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(304, 199);
            this.Controls.Add(this.lblAppName);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.lblAccount);
            this.Controls.Add(this.txtAccount);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSave);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
