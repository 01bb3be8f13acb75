/*
 * Loads account and project-code settings from argument.config into the dialog, lets the user edit
 * them, and on OK validates them, copies them into public fields and writes part of them back. The
 * caller reads those fields after the dialog closes with OK. The two CheckedChanged handlers keep
 * the original-account and preset-account options from being active together. Lang relabels
 * controls using the Tag keys set in InitializeComponent, so it must run after it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using MLanguage;

namespace PrintLogin
{
    public class SettingsForm : Form
    {
        #region "宣告"
        /// <summary>
        /// Filled from the config in the constructor and overwritten by btnOK_Click, so they hold
        /// the accepted values once the dialog returns OK.
        /// </summary>
        public bool UseOriginalAccount;
        public bool PresetLoginAccount;
        public string PresetAct = "";
        public string PresetPwd = "";
        public string ProjectCode = "";
        public bool ApplyToAllJobs;
        /// <summary>
        /// Caption for validation message boxes; Lang replaces it with localized text.
        /// </summary>
        private string FormTitle = "Client Settings";
        #endregion

        public SettingsForm()
        {
            InitializeComponent();

            // TryParse yields false when the stored value is missing or not a boolean.
            bool.TryParse(Global.GetArgumentConfig("argument.config", "General", "UseOriginalAccount"), out UseOriginalAccount);
            // Upper-cased to match the text box's CharacterCasing.Upper.
            ProjectCode = Global.GetArgumentConfig("argument.config", "ProjectMode", "ProjectCode").ToUpper();
            bool.TryParse(Global.GetArgumentConfig("argument.config", "ProjectMode", "ApplyToAllJobs"), out ApplyToAllJobs);

            // Setting Checked to true raises CheckedChanged, which disables the preset group;
            // false leaves it enabled.
            chkUseOriginalAccount.Checked = UseOriginalAccount;
            txtProjectCode.Text = ProjectCode;
            chkApplyToAllJobs.Checked = ApplyToAllJobs;

            Lang();
        }

        private void chkUseOriginalAccount_CheckedChanged(object sender, EventArgs e)
        {
            // Re-enabling the group does not enable its text boxes; those follow
            // chkPresetLoginAccount.
            grpPresetLoginAccount.Enabled = (!chkUseOriginalAccount.Checked);
        }

        private void chkPresetLoginAccount_CheckedChanged(object sender, EventArgs e)
        {
            // While a preset account is chosen, the original-account option cannot be switched on.
            chkUseOriginalAccount.Enabled = (!chkPresetLoginAccount.Checked);
            txtPresetAct.Enabled = (chkPresetLoginAccount.Checked);
            txtPresetPwd.Enabled = (chkPresetLoginAccount.Checked);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Empty is allowed; otherwise digits only, so "0123" passes and "12A" is rejected.
            if ((txtProjectCode.Text.Trim() != "") && (!Regex.IsMatch(txtProjectCode.Text.Trim(), @"^[0-9]+$")))
            {
                MessageBox.Show(MLang.GetIDString("Msg16"), FormTitle);
                // btnOK carries DialogResult.OK, so resetting to None keeps the dialog open after
                // the message.
                DialogResult = DialogResult.None;
                return;
            }

            // Only the account is required; an empty password is accepted.
            if ((chkPresetLoginAccount.Checked) && (txtPresetAct.Text.Trim() == ""))
            {
                MessageBox.Show(MLang.GetIDString("Msg31"), FormTitle);
                DialogResult = DialogResult.None;
                return;
            }

            UseOriginalAccount = chkUseOriginalAccount.Checked;
            PresetLoginAccount = chkPresetLoginAccount.Checked;
            PresetAct = txtPresetAct.Text.Trim();
            PresetPwd = txtPresetPwd.Text.Trim();
            ProjectCode = txtProjectCode.Text.Trim();
            ApplyToAllJobs = chkApplyToAllJobs.Checked;

            // Only these three values are saved; the preset account and password stay in the
            // public fields.
            Global.SetArgumentConfig("argument.config", "General", "UseOriginalAccount", UseOriginalAccount.ToString());
            Global.SetArgumentConfig("argument.config", "ProjectMode", "ProjectCode", ProjectCode);
            Global.SetArgumentConfig("argument.config", "ProjectMode", "ApplyToAllJobs", ApplyToAllJobs.ToString());
        }

        #region "語言設定"
        /// <summary>
        /// 語言設定
        /// </summary>
        private void Lang()
        {
            // Each control's Tag is the MLang key. grpPresetLoginAccount has no Tag and is not
            // relabelled.
            grpGeneral.Text = MLang.GetIDString(grpGeneral.Tag.ToString());
            grpProjectMode.Text = MLang.GetIDString(grpProjectMode.Tag.ToString());
            lblAuthentication.Text = MLang.GetIDString(lblAuthentication.Tag.ToString());
            chkUseOriginalAccount.Text = MLang.GetIDString(chkUseOriginalAccount.Tag.ToString());
            chkPresetLoginAccount.Text = MLang.GetIDString(chkPresetLoginAccount.Tag.ToString());
            lblPresetAct.Text = MLang.GetIDString(lblPresetAct.Tag.ToString());
            lblPresetPwd.Text = MLang.GetIDString(lblPresetPwd.Tag.ToString());
            lblProjectCode.Text = MLang.GetIDString(lblProjectCode.Tag.ToString());
            chkApplyToAllJobs.Text = MLang.GetIDString(chkApplyToAllJobs.Tag.ToString());
            btnOK.Text = MLang.GetIDString(btnOK.Tag.ToString());
            btnCancel.Text = MLang.GetIDString(btnCancel.Tag.ToString());
            FormTitle = MLang.GetIDString("SettingsFormTitle");
            Text = FormTitle;

        }
        #endregion

        #region "元件"
        private IContainer components = null;
        private Label lblProjectCode;
        private TextBox txtProjectCode;
        private GroupBox grpProjectMode;
        private CheckBox chkUseOriginalAccount;
        private Label lblAuthentication;
        private Button btnOK;
        private Button btnCancel;
        private CheckBox chkApplyToAllJobs;
        private GroupBox grpGeneral;
        private TextBox txtPresetAct;
        private CheckBox chkPresetLoginAccount;
        private GroupBox grpPresetLoginAccount;
        private TextBox txtPresetPwd;
        private Label lblPresetPwd;
        private Label lblPresetAct;

        /// <summary>
        /// Releases the components container, then the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets layout, the Tag keys Lang reads, and the DialogResult values of OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProjectCode = new System.Windows.Forms.Label();
            this.txtProjectCode = new System.Windows.Forms.TextBox();
            this.grpProjectMode = new System.Windows.Forms.GroupBox();
            this.chkApplyToAllJobs = new System.Windows.Forms.CheckBox();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.chkUseOriginalAccount = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpGeneral = new System.Windows.Forms.GroupBox();
            this.txtPresetAct = new System.Windows.Forms.TextBox();
            this.chkPresetLoginAccount = new System.Windows.Forms.CheckBox();
            this.grpPresetLoginAccount = new System.Windows.Forms.GroupBox();
            this.txtPresetPwd = new System.Windows.Forms.TextBox();
            this.lblPresetAct = new System.Windows.Forms.Label();
            this.lblPresetPwd = new System.Windows.Forms.Label();
            this.grpProjectMode.SuspendLayout();
            this.grpGeneral.SuspendLayout();
            this.grpPresetLoginAccount.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblProjectCode
            // 
            this.lblProjectCode.AutoSize = true;
            this.lblProjectCode.Location = new System.Drawing.Point(20, 22);
            this.lblProjectCode.Name = "lblProjectCode";
            this.lblProjectCode.Size = new System.Drawing.Size(65, 12);
            this.lblProjectCode.TabIndex = 0;
            this.lblProjectCode.Tag = "ProjectCode";
            this.lblProjectCode.Text = "Project Code";
            // 
            // txtProjectCode
            // 
            this.txtProjectCode.BackColor = System.Drawing.Color.White;
            this.txtProjectCode.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtProjectCode.Location = new System.Drawing.Point(107, 19);
            this.txtProjectCode.MaxLength = 12;
            this.txtProjectCode.Name = "txtProjectCode";
            this.txtProjectCode.Size = new System.Drawing.Size(148, 22);
            this.txtProjectCode.TabIndex = 1;
            // 
            // grpProjectMode
            // 
            this.grpProjectMode.Controls.Add(this.chkApplyToAllJobs);
            this.grpProjectMode.Controls.Add(this.txtProjectCode);
            this.grpProjectMode.Controls.Add(this.lblProjectCode);
            this.grpProjectMode.Location = new System.Drawing.Point(12, 170);
            this.grpProjectMode.Name = "grpProjectMode";
            this.grpProjectMode.Size = new System.Drawing.Size(281, 73);
            this.grpProjectMode.TabIndex = 1;
            this.grpProjectMode.TabStop = false;
            this.grpProjectMode.Tag = "ProjectMode";
            this.grpProjectMode.Text = "Project Mode";
            // 
            // chkApplyToAllJobs
            // 
            this.chkApplyToAllJobs.AutoSize = true;
            this.chkApplyToAllJobs.Location = new System.Drawing.Point(107, 47);
            this.chkApplyToAllJobs.Name = "chkApplyToAllJobs";
            this.chkApplyToAllJobs.Size = new System.Drawing.Size(109, 16);
            this.chkApplyToAllJobs.TabIndex = 2;
            this.chkApplyToAllJobs.Tag = "ApplyToAllJobs";
            this.chkApplyToAllJobs.Text = "Apply To All Jobs";
            this.chkApplyToAllJobs.UseVisualStyleBackColor = true;
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.AutoSize = true;
            this.lblAuthentication.Location = new System.Drawing.Point(20, 22);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Size = new System.Drawing.Size(73, 12);
            this.lblAuthentication.TabIndex = 0;
            this.lblAuthentication.Tag = "Authentication";
            this.lblAuthentication.Text = "Authentication";
            // 
            // chkUseOriginalAccount
            // 
            this.chkUseOriginalAccount.AutoSize = true;
            this.chkUseOriginalAccount.Location = new System.Drawing.Point(107, 21);
            this.chkUseOriginalAccount.Name = "chkUseOriginalAccount";
            this.chkUseOriginalAccount.Size = new System.Drawing.Size(149, 16);
            this.chkUseOriginalAccount.TabIndex = 1;
            this.chkUseOriginalAccount.Tag = "UseOriginalAccount";
            this.chkUseOriginalAccount.Text = "Use Original Print Account";
            this.chkUseOriginalAccount.UseVisualStyleBackColor = true;
            this.chkUseOriginalAccount.CheckedChanged += new System.EventHandler(this.chkUseOriginalAccount_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(136, 253);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Tag = "OK";
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(217, 253);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Tag = "Cancel";
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grpGeneral
            // 
            this.grpGeneral.Controls.Add(this.grpPresetLoginAccount);
            this.grpGeneral.Controls.Add(this.chkUseOriginalAccount);
            this.grpGeneral.Controls.Add(this.lblAuthentication);
            this.grpGeneral.Location = new System.Drawing.Point(12, 12);
            this.grpGeneral.Name = "grpGeneral";
            this.grpGeneral.Size = new System.Drawing.Size(283, 148);
            this.grpGeneral.TabIndex = 2;
            this.grpGeneral.TabStop = false;
            this.grpGeneral.Tag = "General";
            this.grpGeneral.Text = "General";
            // 
            // txtPresetAct
            // 
            this.txtPresetAct.Enabled = false;
            this.txtPresetAct.Location = new System.Drawing.Point(85, 24);
            this.txtPresetAct.MaxLength = 200;
            this.txtPresetAct.Name = "txtPresetAct";
            this.txtPresetAct.Size = new System.Drawing.Size(148, 22);
            this.txtPresetAct.TabIndex = 2;
            // 
            // chkPresetLoginAccount
            // 
            this.chkPresetLoginAccount.AutoSize = true;
            this.chkPresetLoginAccount.Location = new System.Drawing.Point(8, 1);
            this.chkPresetLoginAccount.Name = "chkPresetLoginAccount";
            this.chkPresetLoginAccount.Size = new System.Drawing.Size(124, 16);
            this.chkPresetLoginAccount.TabIndex = 0;
            this.chkPresetLoginAccount.Tag = "PresetLoginAccount";
            this.chkPresetLoginAccount.Text = "Preset Login Account";
            this.chkPresetLoginAccount.UseVisualStyleBackColor = true;
            this.chkPresetLoginAccount.CheckedChanged += new System.EventHandler(this.chkPresetLoginAccount_CheckedChanged);
            // 
            // grpPresetLoginAccount
            // 
            this.grpPresetLoginAccount.Controls.Add(this.lblPresetPwd);
            this.grpPresetLoginAccount.Controls.Add(this.lblPresetAct);
            this.grpPresetLoginAccount.Controls.Add(this.txtPresetPwd);
            this.grpPresetLoginAccount.Controls.Add(this.txtPresetAct);
            this.grpPresetLoginAccount.Controls.Add(this.chkPresetLoginAccount);
            this.grpPresetLoginAccount.Location = new System.Drawing.Point(22, 43);
            this.grpPresetLoginAccount.Name = "grpPresetLoginAccount";
            this.grpPresetLoginAccount.Size = new System.Drawing.Size(246, 89);
            this.grpPresetLoginAccount.TabIndex = 2;
            this.grpPresetLoginAccount.TabStop = false;
            // 
            // txtPresetPwd
            // 
            this.txtPresetPwd.Enabled = false;
            this.txtPresetPwd.Location = new System.Drawing.Point(85, 52);
            this.txtPresetPwd.Name = "txtPresetPwd";
            this.txtPresetPwd.PasswordChar = '*';
            this.txtPresetPwd.Size = new System.Drawing.Size(148, 22);
            this.txtPresetPwd.TabIndex = 4;
            // 
            // lblPresetAct
            // 
            this.lblPresetAct.AutoSize = true;
            this.lblPresetAct.Location = new System.Drawing.Point(27, 27);
            this.lblPresetAct.Name = "lblPresetAct";
            this.lblPresetAct.Size = new System.Drawing.Size(44, 12);
            this.lblPresetAct.TabIndex = 1;
            this.lblPresetAct.Tag = "Account";
            this.lblPresetAct.Text = "Account";
            // 
            // lblPresetPwd
            // 
            this.lblPresetPwd.AutoSize = true;
            this.lblPresetPwd.Location = new System.Drawing.Point(27, 55);
            this.lblPresetPwd.Name = "lblPresetPwd";
            this.lblPresetPwd.Size = new System.Drawing.Size(48, 12);
            this.lblPresetPwd.TabIndex = 3;
            this.lblPresetPwd.Tag = "Password";
            this.lblPresetPwd.Text = "Password";
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(307, 288);
            this.Controls.Add(this.grpGeneral);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpProjectMode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Client Settings";
            this.grpProjectMode.ResumeLayout(false);
            this.grpProjectMode.PerformLayout();
            this.grpGeneral.ResumeLayout(false);
            this.grpGeneral.PerformLayout();
            this.grpPresetLoginAccount.ResumeLayout(false);
            this.grpPresetLoginAccount.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
