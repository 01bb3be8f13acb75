/*
 * Shows a borderless, top-most 320×120 screen, centred on the display, with MainForm.MainFormTitle
 * in 14-point bold. It closes itself once the given number of milliseconds has passed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrintLogin
{
    /// <summary>
    /// 啟動畫面：顯示程式標題，指定毫秒後自行關閉。
    /// </summary>
    public class Splash : Form
    {
        private Label lblTitle;
        private Timer tmrClose;

        public Splash(int milliseconds)
        {
            lblTitle = new Label();
            lblTitle.Dock = DockStyle.Fill;
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            lblTitle.Text = MainForm.MainFormTitle;
            Controls.Add(lblTitle);
            tmrClose = new Timer();
            // Must be at least 1, or the Timer throws.
            tmrClose.Interval = milliseconds;
            tmrClose.Tick += new EventHandler(tmrClose_Tick);
            ClientSize = new Size(320, 120);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Load += new EventHandler(Splash_Load);
        }

        private void Splash_Load(object sender, EventArgs e)
        {
            // Counting starts on Load rather than in the constructor, so the full time passes
            // while the screen is visible.
            tmrClose.Start();
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            tmrClose.Stop();
            Close();
        }
    }
}
