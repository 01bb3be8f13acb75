using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PrintLogin
{
	partial class MainForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private IContainer components;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.cmsTrayIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoginInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.ntfMinimize = new System.Windows.Forms.NotifyIcon(this.components);
            this.tsmiSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmsTrayIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmsTrayIcon
            // 
            this.cmsTrayIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiRestore,
            this.tsmiLanguage,
            this.tsmiSettings,
            this.tsmiSep2,
            this.tsmiLoginInfo,
            this.tsmiLogout,
            this.tsmiSep1,
            this.tsmiExit});
            this.cmsTrayIcon.Name = "cmsTrayIcon";
            this.cmsTrayIcon.Size = new System.Drawing.Size(158, 170);
            this.cmsTrayIcon.Opening += new System.ComponentModel.CancelEventHandler(this.cmsTrayIcon_Opening);
            // 
            // tsmiRestore
            // 
            this.tsmiRestore.Enabled = false;
            this.tsmiRestore.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold);
            this.tsmiRestore.Name = "tsmiRestore";
            this.tsmiRestore.Size = new System.Drawing.Size(157, 22);
            this.tsmiRestore.Tag = "Restore";
            this.tsmiRestore.Text = "&Restore...";
            this.tsmiRestore.Visible = false;
            this.tsmiRestore.Click += new System.EventHandler(this.tsmiRestore_Click);
            // 
            // tsmiLanguage
            // 
            this.tsmiLanguage.Name = "tsmiLanguage";
            this.tsmiLanguage.Size = new System.Drawing.Size(157, 22);
            this.tsmiLanguage.Tag = "Language";
            this.tsmiLanguage.Text = "&Language";
            // 
            // tsmiLoginInfo
            // 
            this.tsmiLoginInfo.Name = "tsmiLoginInfo";
            this.tsmiLoginInfo.Size = new System.Drawing.Size(157, 22);
            this.tsmiLoginInfo.Tag = "LoginInfo";
            this.tsmiLoginInfo.Text = "Login &Information";
            this.tsmiLoginInfo.Click += new System.EventHandler(this.tsmiLoginInfo_Click);
            // 
            // tsmiSettings
            // 
            this.tsmiSettings.Name = "tsmiSettings";
            this.tsmiSettings.Size = new System.Drawing.Size(157, 22);
            this.tsmiSettings.Tag = "Settings";
            this.tsmiSettings.Text = "&Settings...";
            this.tsmiSettings.Click += new System.EventHandler(this.tsmiSettings_Click);
            // 
            // tsmiLogout
            // 
            this.tsmiLogout.Name = "tsmiLogout";
            this.tsmiLogout.Size = new System.Drawing.Size(157, 22);
            this.tsmiLogout.Tag = "Logout";
            this.tsmiLogout.Text = "Log&out";
            this.tsmiLogout.Click += new System.EventHandler(this.tsmiLogout_Click);
            // 
            // tsmiSep1
            // 
            this.tsmiSep1.Name = "tsmiSep1";
            this.tsmiSep1.Size = new System.Drawing.Size(154, 6);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Size = new System.Drawing.Size(157, 22);
            this.tsmiExit.Tag = "Exit";
            this.tsmiExit.Text = "E&xit";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // ntfMinimize
            // 
            this.ntfMinimize.ContextMenuStrip = this.cmsTrayIcon;
            this.ntfMinimize.Icon = ((System.Drawing.Icon)(resources.GetObject("ntfMinimize.Icon")));
            this.ntfMinimize.Text = "Print Login";
            this.ntfMinimize.Visible = true;
            this.ntfMinimize.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ntfMinimize_MouseDoubleClick);
            // 
            // tsmiSep2
            // 
            this.tsmiSep2.Name = "tsmiSep2";
            this.tsmiSep2.Size = new System.Drawing.Size(154, 6);
            this.tsmiSep2.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MagicShow User Login";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.cmsTrayIcon.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        private ContextMenuStrip cmsTrayIcon;
        private NotifyIcon ntfMinimize;
        private ToolStripMenuItem tsmiRestore;
        private ToolStripMenuItem tsmiLogout;
        private ToolStripSeparator tsmiSep1;
        private ToolStripMenuItem tsmiExit;
        private ToolStripMenuItem tsmiLoginInfo;
        private ToolStripMenuItem tsmiLanguage;
        private ToolStripMenuItem tsmiSettings;
        private ToolStripSeparator tsmiSep2;
	}
}
