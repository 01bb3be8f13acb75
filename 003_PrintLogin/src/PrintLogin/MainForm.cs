/*
 * A tray-resident form that listens for login and logout requests on TCP port 38001 through a
 * Listener running on its own thread, and maps a network share with net.exe. Settings come from
 * argument.config when the form loads and are pushed onto the Listener, both at creation and again
 * whenever the settings dialog is accepted. Listener events and timer ticks are routed through
 * ControlHelper.UIThread with this form before they change login state, the tray tooltip or pop-up
 * windows. A login starts tmrLogout, whose tick clears the login, while tmrStartServer repeats the
 * server start and the share mapping every 30 seconds.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Timers;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using MLanguage;
using UIThread20DesktopHelper;
using Timer = System.Timers.Timer;
using PrintLogin.Properties;

namespace PrintLogin
{
    public partial class MainForm : Form
    {
        #region General "字段"
        /// <summary>
        /// Created once by StartServer and kept afterwards; its login fields are written directly
        /// by SetLogout and CallSettings.
        /// </summary>
        private Listener MyListener;
        private Thread ServerThread;
        private Timer tmrLogout;
        /// <summary>
        /// Holds the account shown in the tray; when built with only an account, LoginTime and
        /// LogoutTime both stay at their default and so are equal, which tsmiLoginInfo_Click treats
        /// as having no times to show.
        /// </summary>
        public class LoginInfo
        {
            public string LoginAccount;
            public DateTime LoginTime;
            public DateTime LogoutTime;
            public LoginInfo(string loginAccount) { LoginAccount = loginAccount; }
            public LoginInfo(string loginAccount, DateTime loginTime, int timeout)
            {
                LoginAccount = loginAccount;
                LoginTime = loginTime;
                LogoutTime = LoginTime + TimeSpan.FromSeconds(timeout);
            }
            /// <summary>
            /// Clears only the account; code that asks whether anyone is logged in tests
            /// LoginAccount against an empty string rather than li against null.
            /// </summary>
            public void Clear() { LoginAccount = ""; }
        }
        /// <summary>
        /// Stays null until the first login or preset account.
        /// </summary>
        private LoginInfo li;
        private string Version = "";

        /// <summary>
        /// Set once the listener thread has started; StartServer does nothing while it is true, so
        /// the 30-second timer cannot start a second thread.
        /// </summary>
        private bool Ready;
        private bool General_UseOriginalAccount;
        private string ProjMode_ProjectCode = "";
        private bool ProjMode_ApplyToAllJobs;
        private Timer tmrStartServer;
        #endregion General "字段"

        #region Main Form "相关"

        #region 互动区
        public static string MainFormTitle = "MagicShow User Login";

        public static string sLang = "";
        public MainForm()
        {
            // Version must be set and simplified here, before MainForm_Load calls Lang, because
            // Lang appends it to the title.
            InitializeComponent();

            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            SimplifyVersionString();

            // Its interval is set for each login by SetLogin.
            tmrLogout = new Timer();
            tmrLogout.Elapsed += new ElapsedEventHandler(tmrLogout_Elapsed);

            tmrStartServer = new Timer();
            tmrStartServer.Interval = 30000;
            tmrStartServer.Elapsed += new ElapsedEventHandler(tmrStartServer_Elapsed);
        }
        /// <summary>
        /// Steps run in order: read config, load the language file and apply it, hide, start
        /// listening, map the share, then start the retry timer. bool.TryParse leaves a flag false
        /// when the setting is missing or malformed.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            //Load 'Argument.config'
            bool.TryParse( Global.GetArgumentConfig("argument.config", "General", "UseOriginalAccount"), out General_UseOriginalAccount);
            ProjMode_ProjectCode = Global.GetArgumentConfig("argument.config", "ProjectMode", "ProjectCode").ToUpper();
            bool.TryParse(Global.GetArgumentConfig("argument.config", "ProjectMode", "ApplyToAllJobs"), out ProjMode_ApplyToAllJobs);
            sLang = Global.GetArgumentConfig("argument.config", "Language", "Lang");
            if (sLang == "")
                sLang = "TC";

            // The language file has to be loaded before Lang, which reads every caption from it.
            MLang.LoadFile("Lang\\" + sLang);
            Lang();

            Hide();

            //開啟Server
            StartServer();
            //網路驅動器對應登入
            NetUse();
            //開啟Server狀態檢測計時器
            tmrStartServer.Start();

            //讀取支援語系資料夾
            string[] Languages = Directory.GetDirectories(@"Lang");
            // One menu entry per subfolder of Lang; the folder name is the Tag that tsmiLang_Click
            // saves and that cmsTrayIcon_Opening compares to set the check mark, and the caption
            // is the resource string of the same name.
            foreach (string Language in Languages)
            {
                string LangName = Path.GetFileName(Language);
                string LangCaption = Resources.ResourceManager.GetString(LangName);
                var tMenuItem = new ToolStripMenuItem();
                tMenuItem.Name = LangName;
                tMenuItem.Tag = LangName;
                tMenuItem.Text = LangCaption;
                tMenuItem.Click += new System.EventHandler(this.tsmiLang_Click);
                tsmiLanguage.DropDownItems.Add(tMenuItem);
            }
        }

        /// <summary>
        /// Does nothing when no IP is configured. A leading backslash pair is stripped and then
        /// added back, so "host" and "\\host" both become \\host. The process is started and
        /// disposed without waiting for net.exe to finish, so its result is not checked.
        /// </summary>
        private void NetUse()
        {
            string ip = Global.GetArgumentConfig("argument.config", "NetUse", "IP");
            string userName = Global.GetArgumentConfig("argument.config", "NetUse", "UserName");
            string password = Global.GetArgumentConfig("argument.config", "NetUse", "Password");

            if (ip == "") return;
            if (ip.StartsWith(@"\\")) ip = ip.Remove(0, 2);

            Process cmdProcess = new Process();
            cmdProcess.StartInfo.FileName = "net.exe";
            cmdProcess.StartInfo.Arguments = @"use " + QuoteArgument(@"\\" + ip) + @" " + QuoteArgument(password) + @" /user:" + QuoteArgument(userName);
            cmdProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            cmdProcess.StartInfo.UseShellExecute = false;
            cmdProcess.StartInfo.CreateNoWindow = true;
            cmdProcess.Start();
            cmdProcess.Dispose();
        }

        /// <summary>
        /// Empty or null values produce an empty string, so that argument drops out; otherwise
        /// embedded quotes become \" and the whole is wrapped, e.g. ab"c gives "ab\"c".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        private void StartServer()
        {
            IPAddress ipAddress = IPAddress.Any;
            if (ipAddress != null)
            {
                if (!Ready)
                {
                    int portNumber = 38001;
                    IPEndPoint localEndPoint = new IPEndPoint(ipAddress, portNumber);

                    // The first call creates the Listener and copies the settings onto it; a later
                    // call reuses it and only binds it to the endpoint again.
                    if (MyListener == null)
                    {
                        MyListener = new Listener(localEndPoint);		//绑定listener物件
                        MyListener.SetLogin += MyListener_SetLogin;
                        MyListener.SetLogout += MyListener_SetLogout;
                        MyListener.ShowNotifyWindow += MyListener_ShowNotifyWindow;
                        MyListener.UseOriginalAccount = General_UseOriginalAccount;
                        MyListener.ProjectCode = ProjMode_ProjectCode;
                        MyListener.ApplyToAllJobs = ProjMode_ApplyToAllJobs;
                    }
                    else MyListener.InitialTcpListener(localEndPoint);

                    // StartListen runs on a separate thread so the form keeps handling messages;
                    // closing sets Done and joins this thread.
                    ServerThread = new Thread(new ThreadStart(MyListener.StartListen));
                    ServerThread.Start();

                    Ready = true;
                    ntfMinimize.Icon = Resources.logo2;
                    SetNotifyIconText();

                    // A failure to write the event log entry is ignored so it cannot stop the
                    // server from being reported ready.
                    try
                    {
                        EventLog.WriteEntry(Application.ProductName, "READY TO PRINT [" + ((ipAddress == IPAddress.Any) ? " 'any' " : ipAddress.ToString()) + "]");
                    }
                    catch
                    {}
                }
            }
            else
            {
                if(Ready)
                {
                    MyListener.Done = true;
                    ServerThread.Join();
                    Ready = false;
                }
                ntfMinimize.Icon = Resources.logo2_offline;
                SetNotifyIconText();
            }
        }

        /// <summary>
        /// Minimizing hides the form, leaving only the tray icon.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                Hide();
        }
        /// <summary>
        /// A user close only minimizes and cancels, so the program keeps running in the tray; other
        /// reasons, such as Application.Exit from the Exit item, stop the listener and wait for its
        /// thread before closing.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                MinimizeWindow();
                e.Cancel = true;
            }
            else if (Ready)
            {
                MyListener.Done = true;
                ServerThread.Join();
            }
        }
        private void MyListener_SetLogin(string account, int logoutSecond)
        {
            SetLoginDelegate(account, logoutSecond);
        }

        /// <summary>
        /// Routes SetLogin through ControlHelper.UIThread with this form rather than running it on
        /// the caller's thread.
        /// </summary>
        private void SetLoginDelegate(string account, int logoutSecond)
        {
            ControlHelper.UIThread(this, delegate
            {
                SetLogin(account, logoutSecond);
            });
        }

        private void MyListener_SetLogout()
        {
            SetLogoutDelegate();
        }

        /// <summary>
        /// Also used by the logout timer, whose System.Timers Elapsed handler runs on a thread-pool
        /// thread.
        /// </summary>
        private void SetLogoutDelegate()
        {
            ControlHelper.UIThread(this, delegate
            {
                SetLogout();
            });
        }

        private void MyListener_ShowNotifyWindow(int waitTime, string notifyTitle, string notifyText, Color notifyBackColor)
        {
            ShowNotifyWindowDelegate(waitTime, notifyTitle, notifyText, notifyBackColor);
        }
        private void ShowNotifyWindowDelegate(int waitTime, string notifyTitle, string notifyText, Color notifyBackColor)
        {
            ControlHelper.UIThread(this, delegate
            {
                ShowNotifyWindow(waitTime, notifyTitle, notifyText, notifyBackColor);
            });
        }

        /// <summary>
        /// Sizes the pop-up from the longest line by character count (ties keep the first). The
        /// base is 220 by 120; width grows by however much the measured line exceeds 180, and
        /// height grows by one measured line height per line beyond three. E.g. a 250-pixel-wide
        /// line, 12 pixels high, in five lines gives 290 by 144.
        /// </summary>
        private void ShowNotifyWindow(int waitTime, string notifyTitle, string notifyText, Color notifyBackColor)
        {
            string[] notifyTexts = notifyText.Split('\n');
            int longest = 0;
            for (int i = 0; i < notifyTexts.Length; i++)
            {
                if (notifyTexts[i].Length > notifyTexts[longest].Length)
                    longest = i;
            }
            SizeF notifySize = new SizeF();
            using (Graphics g = CreateGraphics())
            {
                notifySize = g.MeasureString(notifyTexts[longest], Font);
            }

            int nwWidth = 180;
            int widthDifference = 40;
            int nwFinalWidth = nwWidth + widthDifference;

            int nwHeight = 100;
            int heightDifference = 20;
            int nwFinalHeight = nwHeight + heightDifference;

            if (notifySize.Width > nwWidth)
                nwFinalWidth += (int)notifySize.Width - nwWidth;

            int nwAddedLine = notifyTexts.Length - 3;
            if (nwAddedLine > 0)
                nwFinalHeight += (int)notifySize.Height * nwAddedLine;

            ShowNotifyWindow(waitTime, notifyTitle, notifyText, notifyBackColor, nwFinalWidth, nwFinalHeight);
        }

        private void ShowNotifyWindow(int nwWaitTime, string nwTitle, string nwText, Color nwColor, int nwWidth, int nwHeight)
        {
            var nw = new TestNotifyWindow.NotifyWindow();
            nw.Text = nwText;
            nw.Title = nwTitle;
            nw.BackColor = nwColor;
            nw.SetDimensions(nwWidth, nwHeight);
            nw.WaitTime = nwWaitTime;
            nw.Notify();
        }
        #endregion 互动区

        #region MenuTrayIcon "相关"

        /// <summary>
        /// bSettingsFormVisible keeps a double-click from opening a second settings dialog while
        /// one is shown.
        /// </summary>
        private void ntfMinimize_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !bSettingsFormVisible)
                CallSettings();
        }

        private void tsmiRestore_Click(object sender, EventArgs e)
        {
            RestoreWindow();
        }

        /// <summary>
        /// The times are shown only when they differ, which is not the case for a preset account
        /// created with the one-argument LoginInfo.
        /// </summary>
        private void tsmiLoginInfo_Click(object sender, EventArgs e)
        {
            ntfMinimize.ShowBalloonTip(100, "[" + MLang.GetIDString("Msg02") + "]",
                "\r\n" + MLang.GetIDString("Msg03") + "：" + li.LoginAccount +
                "\r\n" + ((li.LoginTime != li.LogoutTime) ? MLang.GetIDString("Msg04") + "：" + li.LoginTime.ToString() + "\r\n\r\n" : "") +
                ((li.LoginTime != li.LogoutTime) ? MLang.GetIDString("Msg10") + " " + li.LogoutTime.ToString() + " " + MLang.GetIDString("Msg11") + "\r\n" : ""),
                ToolTipIcon.Info);
        }

        private void tsmiLogout_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == MessageBox.Show(MLang.GetIDString("Msg01") + "： " + li.LoginAccount + " ？", MainFormTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                SetLogout();
        }

        private void tsmiSettings_Click(object sender, EventArgs e)
        {
            if (!bSettingsFormVisible)
                CallSettings();
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Saves the chosen language to argument.config before reloading, because
        /// cmsTrayIcon_Opening rereads the language from that file each time the menu opens.
        /// </summary>
        private void tsmiLang_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            sLang = menuItem.Tag.ToString();

            Global.SetArgumentConfig("argument.config", "Language", "Lang", sLang);

            MLang.LoadFile("Lang\\" + sLang);
            Lang();
        }

        /// <summary>
        /// Reloads the language from the config file on every opening, ticks the matching language
        /// entry, and shows the login items only while an account is set.
        /// </summary>
        private void cmsTrayIcon_Opening(object sender, CancelEventArgs e)
        {
            sLang = Global.GetArgumentConfig("argument.config", "Language", "Lang");
            if (sLang == "")
                sLang = "TC";

            MLang.LoadFile("Lang\\" + sLang);
            Lang();

            foreach (ToolStripMenuItem menuItem in tsmiLanguage.DropDownItems)
            {
                if (menuItem.Tag.ToString() == sLang)
                    menuItem.Checked = true;
                else
                    menuItem.Checked = false;
            }

            if (li != null && li.LoginAccount != "")
            {
                tsmiLoginInfo.Visible = true;
                tsmiLogout.Enabled = true;
            }
            else
            {
                tsmiLoginInfo.Visible = false;
                tsmiLogout.Enabled = false;
            }
        }
        #endregion MenuTrayIcon "相关"

        #region Timer "相关"
        /// <summary>
        /// Once Ready is true StartServer returns without doing anything, but NetUse runs net.exe
        /// again on every 30-second tick.
        /// </summary>
        private void tmrStartServer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StartServer();
            NetUse();
        }
        private void tmrLogout_Elapsed(object sender, ElapsedEventArgs e)
        {
            SetLogoutDelegate();
        }
        #endregion Timer "相关"

        #region Other "相关"
        private void MinimizeWindow()
        {
            WindowState = FormWindowState.Minimized;
            Hide();
        }

        private void RestoreWindow()
        {
            Show();
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Clamps the timeout to 1 through 86400 seconds, with zero or negative meaning 3600; e.g.
        /// 0 gives 3600 and a 3,600,000 ms timer, and 100000 gives 86400. The timer is stopped
        /// before the interval changes so a new login restarts the countdown.
        /// </summary>
        private void SetLogin(string account, int logoutSecond)
        {
            logoutSecond = (logoutSecond > 86400) ? 86400 : (logoutSecond <= 0) ? 3600 : logoutSecond;
            li = new LoginInfo(account, DateTime.Now, logoutSecond);

            tmrLogout.Stop();
            tmrLogout.Interval = logoutSecond * 1000;
            tmrLogout.Start();

            SetNotifyIconText();
        }

        /// <summary>
        /// Stopping tmrLogout here keeps the repeating timer from ticking again after a logout. li
        /// is kept and only its account is cleared.
        /// </summary>
        private void SetLogout()
        {
            tmrLogout.Stop();
            if(MyListener != null)
            {
                MyListener.IsLogin = false;
                MyListener.LoginAccount = "";
                MyListener.LoginPassword = "";
            }

            if (li != null)
                li.Clear();

            SetNotifyIconText();
        }

        bool bSettingsFormVisible;
        /// <summary>
        /// The settings are copied onto the listener only on OK. A preset account marks the
        /// listener logged in with the encrypted password, but starts no logout timer. If
        /// UseOriginalAccount is on, SetLogout then clears any login, including a preset just set.
        /// </summary>
        private void CallSettings()
        {
            bSettingsFormVisible = true;
            SettingsForm frmSettings = new SettingsForm();

            if (DialogResult.OK == frmSettings.ShowDialog())
            {
                General_UseOriginalAccount = frmSettings.UseOriginalAccount;
                ProjMode_ProjectCode = frmSettings.ProjectCode;
                ProjMode_ApplyToAllJobs = frmSettings.ApplyToAllJobs;
                if (MyListener != null)
                {
                    MyListener.UseOriginalAccount = General_UseOriginalAccount;
                    MyListener.ProjectCode = ProjMode_ProjectCode;
                    MyListener.ApplyToAllJobs = ProjMode_ApplyToAllJobs;
                    if (frmSettings.PresetLoginAccount)
                    {
                        string account = frmSettings.PresetAct;
                        string password = frmSettings.PresetPwd;
                        MyListener.IsLogin = true;
                        MyListener.LoginAccount = account;
                        MyListener.LoginPassword = Global.EncryptText(password);
                        li = new LoginInfo(account);
                        SetNotifyIconText();
                    }
                }
                if (General_UseOriginalAccount)
                    SetLogout();
            }

            frmSettings.Dispose();
            bSettingsFormVisible = false;
        }

        /// <summary>
        /// Always resets the tooltip to the title first, so repeated calls don't append the account
        /// twice.
        /// </summary>
        private void SetNotifyIconText()
        {
            ntfMinimize.Text = MainFormTitle;
            if (li != null && li.LoginAccount != "")
                ntfMinimize.Text += "\r\n" + MLang.GetIDString("Msg12") + " " + li.LoginAccount + " " + MLang.GetIDString("Msg13");
        }

        /// <summary>
        /// Each menu item's Tag is the string ID looked up in the loaded language file; the static
        /// MainFormTitle gets the version appended, and the tooltip is rebuilt from it.
        /// </summary>
        private void Lang()
        {
            tsmiLoginInfo.Text = MLang.GetIDString(tsmiLoginInfo.Tag.ToString());
            tsmiLogout.Text = MLang.GetIDString(tsmiLogout.Tag.ToString());
            tsmiExit.Text = MLang.GetIDString(tsmiExit.Tag.ToString());
            tsmiLanguage.Text = MLang.GetIDString(tsmiLanguage.Tag.ToString());
            tsmiSettings.Text = MLang.GetIDString(tsmiSettings.Tag.ToString());
            MainFormTitle = MLang.GetIDString("MainFormTitle") + " v" + Version;
            this.Text = MainFormTitle;
            SetNotifyIconText();
        }

        private void SimplifyVersionString()
        {
            while (Version.EndsWith(".0"))
                Version = Version.Substring(0, Version.Length - 2);
            if (!Version.Contains("."))
                Version += ".0";
        }
        #endregion Other "相关"
        #endregion Main Form "相关"

    }
}
