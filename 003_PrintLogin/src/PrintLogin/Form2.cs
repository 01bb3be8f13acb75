/*
 * Project-code dialog of the PCMOPENWPD/WPA messages: prefilled with the given code, it counts
 * down the seconds left and closes as cancelled when they run out. OK accepts digits only.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using MLanguage;

namespace PrintLogin
{
    public class Form2 : Form
    {
        /// <summary>
        /// Holds the passed-in code until OK accepts a new one, so a cancelled or timed-out dialog
        /// reports the original code.
        /// </summary>
        public string ProjectCode = "";
        private int LastSeconds;

        public Form2(int seconds, string projectCode)
        {
            InitializeComponent();

            LastSeconds = seconds;
            ProjectCode = projectCode;
            txtProjectCode.Text = projectCode;

            Lang();
            tmrCountdown.Start();
        }

        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            LastSeconds--;
            lblSeconds.Text = String.Format(MLang.GetIDString("Msg06"), LastSeconds);
            if (LastSeconds <= 0)
            {
                tmrCountdown.Stop();
                // Setting DialogResult closes the modal dialog, and ProjectCode keeps the code it
                // was given.
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Unlike Form1, btnOK has no DialogResult, so the form stays open unless this handler sets
        /// one; invalid input only shows Msg16.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The trimmed text must be one or more ASCII digits: "  0123 " passes as "0123", while
            // "" and "12A" fail.
            if (!Regex.IsMatch(txtProjectCode.Text.Trim(), @"^[0-9]+$"))
            {
                MessageBox.Show(MLang.GetIDString("Msg16"), Text);
                return;
            }
            // The timer stops only on valid input, so a rejected entry leaves the countdown
            // running.
            tmrCountdown.Stop();
            ProjectCode = txtProjectCode.Text.Trim();
            DialogResult = DialogResult.OK;
        }

        #region "語言設定"
        private void Lang()
        {
            lblProjectCode.Text = MLang.GetIDString(lblProjectCode.Tag.ToString());
            btnOK.Text = MLang.GetIDString(btnOK.Tag.ToString());
            btnCancel.Text = MLang.GetIDString(btnCancel.Tag.ToString());
            lblSeconds.Text = String.Format(MLang.GetIDString("Msg06"), LastSeconds);
            Text = MainForm.MainFormTitle;
        }
        #endregion

        #region "元件"
        private IContainer components = null;
        private Label lblProjectCode;
        private TextBox txtProjectCode;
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
            this.lblProjectCode = new System.Windows.Forms.Label();
            this.txtProjectCode = new System.Windows.Forms.TextBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrCountdown = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblProjectCode
            // 
            this.lblProjectCode.Location = new System.Drawing.Point(12, 15);
            this.lblProjectCode.Name = "lblProjectCode";
            this.lblProjectCode.Size = new System.Drawing.Size(90, 16);
            this.lblProjectCode.Tag = "ProjectCode";
            // 
            // txtProjectCode
            // 
            this.txtProjectCode.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtProjectCode.Location = new System.Drawing.Point(108, 12);
            this.txtProjectCode.MaxLength = 12;
            this.txtProjectCode.Name = "txtProjectCode";
            this.txtProjectCode.Size = new System.Drawing.Size(148, 22);
            this.txtProjectCode.TabIndex = 0;
            // 
            // lblSeconds
            // 
            this.lblSeconds.Location = new System.Drawing.Point(12, 44);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(244, 16);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(100, 68);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Tag = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(181, 68);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Tag = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tmrCountdown
            // 
            this.tmrCountdown.Interval = 1000;
            this.tmrCountdown.Tick += new System.EventHandler(this.tmrCountdown_Tick);
            // 
            // Form2
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(270, 103);
            this.Controls.Add(this.lblProjectCode);
            this.Controls.Add(this.txtProjectCode);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
