/*
 * Shows a borderless, top-most note in the bottom-right corner of the primary screen's working
 * area, with a bold title above the body text; it does not take focus and closes after WaitTime
 * milliseconds. Callers set Title, Text, WaitTime and, if needed, SetDimensions before calling
 * Notify, which reads them all.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TestNotifyWindow
{
    /// <summary>
    /// 螢幕右下角的無框提示視窗：顯示標題及內文，WaitTime 毫秒後自行關閉，不取得焦點。
    /// </summary>
    public class NotifyWindow : Form
    {
        public string Title = "";
        public int WaitTime = 8000;
        private Label lblTitle;
        private Label lblText;
        private Timer tmrClose;

        public NotifyWindow()
        {
            lblTitle = new Label();
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 20;
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            lblText = new Label();
            lblText.Dock = DockStyle.Fill;
            tmrClose = new Timer();
            tmrClose.Tick += new EventHandler(tmrClose_Tick);
            // The Fill label is added before the Top one so that it takes only the space left
            // below the title.
            Controls.Add(lblText);
            Controls.Add(lblTitle);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            Padding = new Padding(6);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public void SetDimensions(int width, int height)
        {
            Size = new Size(width, height);
        }

        public void Notify()
        {
            lblTitle.Text = Title;
            lblText.Text = Text;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // The size must already be final here: a 1920×1040 working area and a 300×100 window
            // place the window at (1620, 940).
            Location = new Point(area.Right - Width, area.Bottom - Height);
            // A WaitTime below 1 makes the Timer throw.
            tmrClose.Interval = WaitTime;
            tmrClose.Start();
            Show();
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            tmrClose.Stop();
            Close();
        }
    }
}
