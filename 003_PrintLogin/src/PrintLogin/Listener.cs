/*
 * Runs a polling TCP server that reads one UTF-8 text message per connection, picks a handler by
 * the message's ten-character prefix, and writes back a text reply. Open-window messages show
 * Form1 and, in the P variants, Form2, then answer with account;password, CANCEL or [X].
 * Login-success and login-failure messages update IsLogin and raise SetLogin or SetLogout. Confirm
 * messages build a page-limit summary and either ask Yes/No or raise ShowNotifyWindow. The saved
 * credentials and IsSave carry state from an open-window message to a later login-success message,
 * so that order matters.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using MLanguage;

namespace PrintLogin {
	/// <summary>
	/// Listener 的摘要描述。
	/// </summary>
	internal class Listener {
		// Listener 需要訊息
		private static string OPEN_PREFIX = "PCMOPENWND";  // 敏捷模式登入時，登入視窗訊息前墜(不顯示登入列印帳號、密碼輸入窗)
		private static string OPENAD_PREFIX = "PCMOPENWNA"; // 敏捷模式登入時，登入視窗訊息前墜(顯示登入列印帳號、密碼輸入窗)
        /// <summary>
        /// The P variants add a project-code step after login; all four open prefixes have
        /// OPEN_PREFIX's length, which DoMsgProcess relies on when slicing.
        /// </summary>
        private static string OPEN_PREFIX_P = "PCMOPENWPD";  // 敏捷模式登入時，登入視窗訊息前墜(不顯示登入列印帳號、密碼輸入窗)
        private static string OPENAD_PREFIX_P = "PCMOPENWPA"; // 敏捷模式登入時，登入視窗訊息前墜(顯示登入列印帳號、密碼輸入窗)
		private static string LOGINOK_PREFIX = "PCMLOGINOK"; // 敏捷模式登入時，登入成功訊息前墜
		private static string LOGINFL_PREFIX = "PCMLOGINFL"; // 敏捷模式登入時，登入失敗訊息前墜
        /// <summary>
        /// Sliced with LOGINOK_PREFIX.Length, so both login-success prefixes must stay the same
        /// length.
        /// </summary>
        private static string LOGINOK_PREFIX_P = "PCMLOGINPK"; //專業敏捷模式登入時，登入成功訊息前墜
		private static string CONFIRM_PREFIX = "PCMCONFIRM"; // 登入時，列印份數/頁數確認或限制訊息前墜

		// Listener 事件代理
		public delegate void SetLoginDelegate(string account, int logoutSecond);
		public delegate void SetLogoutDelegate();
        public delegate void ShowNotifyWindowDelegate(int waitTime, string notifyTitle, string notifyText, Color notifyBackColor);

		// Listener 事件
		public event SetLoginDelegate SetLogin;
		/// <summary>
		/// Raises SetLogin only when a handler is attached, so the listener runs without
		/// subscribers.
		/// </summary>
		private void FireSetLogin(string account, int logoutSecond) {
			if(SetLogin != null)
				SetLogin(account, logoutSecond);
		}
		public event SetLogoutDelegate SetLogout;
		private void FireSetLogout() {
			if(SetLogout != null)
				SetLogout();
		}
        public event ShowNotifyWindowDelegate ShowNotifyWindow;
        private void FireShowNotifyWindow(int waitTime, string notifyTitle, string notifyText, Color notifyBackColor)
        {
            if (ShowNotifyWindow != null)
                ShowNotifyWindow(waitTime, notifyTitle, notifyText, notifyBackColor);
        }

        /// <summary>
        /// Kept only when the dialog's Save was chosen; replayed for later open-window messages
        /// while logged in and compared with the account in a login-success message.
        /// </summary>
        internal string LoginAccount = "";
        internal string LoginPassword = "";
        /// <summary>
        /// When set, every open-window message is answered with [X] and no dialog is shown.
        /// </summary>
        internal bool UseOriginalAccount = false;
        /// <summary>
        /// With ApplyToAllJobs, lets P-variant requests reuse a code without asking; neither is
        /// assigned in this class.
        /// </summary>
        internal string ProjectCode = "";
        internal bool ApplyToAllJobs = false;
        /// <summary>
        /// This class sets it to true only when a login-success account matches the saved one.
        /// </summary>
        internal bool IsLogin = false;
		/// <summary>
		/// Polled by StartListen's loop; setting it ends the loop, and StartListen clears it
		/// afterwards so listening can start again.
		/// </summary>
		internal bool Done = false;
		/// <summary>
		/// Set from the dialog's Save choice and cleared by the next login-success message, so
		/// saved credentials are adopted once per dialog.
		/// </summary>
		private bool IsSave = false;
		private TcpListener server = null;
		private TcpClient client = null;
		private NetworkStream ns = null;
		
		// 建構函式
		public Listener() {
			
		}
		public Listener(IPEndPoint ipe) {
			server = new TcpListener(ipe);
		}
        /// <summary>
        /// Must be called, or the endpoint constructor used, before StartListen, since the
        /// parameterless constructor leaves server null.
        /// </summary>
        public void InitialTcpListener(IPEndPoint ipe)
        {
            server = new TcpListener(ipe);
        }
		
		// 開始接收服務端的訊息
		public void StartListen() {
			// Shown modally, so the server starts only after the splash closes.
			Splash sp = new Splash(2000);
			sp.ShowDialog();
			sp.Dispose();

			// 基本訊息處理
			Byte[] bytes = new Byte[256];
			String inData = "";
			Byte[] write = new Byte[256];
			String outData = "";

			// Pending is polled every 100 ms instead of blocking in AcceptTcpClient, so a set Done
			// is noticed even without connections.
			server.Start();
			while(!Done) {
				if(!server.Pending()) {
					// 沒連線請求時，暫停 0.1 秒
					Thread.Sleep(100);
					continue;
				}
				// Each connection carries one request and at most one reply; stream and client are
				// closed in finally.
				client = server.AcceptTcpClient();
				ns = client.GetStream();
				try {
					int i = 0; 
					MemoryStream ms = new MemoryStream();
					do { // 讀完已到達的訊息，再整段解碼
						// Stops when Read returns 0 or DataAvailable is false; a 300-byte request
						// read as 256 then 44 bytes is decoded whole.
						i = ns.Read(bytes, 0, bytes.Length);
						ms.Write(bytes, 0, i);
					} while(i > 0 && ns.DataAvailable);
					// An empty request or an empty outData writes nothing before the connection
					// closes.
					if(ms.Length > 0) {
						inData = Encoding.UTF8.GetString(ms.ToArray());
						outData = DoMsgProcess(inData);
						if(outData != "") {
							write = System.Text.Encoding.UTF8.GetBytes(outData);
							ns.Write(write, 0, write.Length);
						}
					}
				} catch { 
				} finally {
					ns.Close();
					client.Close();
				}
			}
			server.Stop();
			Done = false;
		}

		// 各訊息處理
		private string DoMsgProcess(string message) {
			// An empty result means no reply is sent.
			string rtnMsg = "";

			// 登入模式視窗訊息
			if(message.StartsWith(OPEN_PREFIX) || message.StartsWith(OPENAD_PREFIX) || message.StartsWith(OPEN_PREFIX_P) || message.StartsWith(OPENAD_PREFIX_P)) {
                // Needs five digits of seconds and one reason character after the prefix; e.g.
                // PCMOPENWND000301Report gives seconds 30, cancelSpooler "1", AppName "Report".
                if (message.Length >= (OPEN_PREFIX.Length + 6))
                {
					// 換登入原因
					int seconds = Convert.ToInt32(message.Substring(OPEN_PREFIX.Length, 5));
					string cancelSpooler = message.Substring(OPEN_PREFIX.Length + 5, 1);
                    string AppName = message.Substring(OPEN_PREFIX.Length + 6);
					bool useAdvancedDlg = message.StartsWith(OPENAD_PREFIX) || message.StartsWith(OPENAD_PREFIX_P);
                    bool notify = message.StartsWith(OPEN_PREFIX_P) || message.StartsWith(OPENAD_PREFIX_P);
					
					// Replaced by the dialog's LastSeconds after a login, then passed to Form2.
					int lastSeconds = seconds;

					if(UseOriginalAccount) // 使用原帳密登入
						rtnMsg = "[X];";
					else if(!IsLogin || (cancelSpooler != "0")) { //無登入 or 登入但有換登入原因
						// An active session is ended first, so SetLogout handlers run before the
						// dialog appears.
						if(IsLogin) // 有登入
							FireSetLogout();

						// 顯示登入畫面
						Form1 fm = null;
						if(useAdvancedDlg == true)
							fm = new Form1(seconds, cancelSpooler, AppName, true);
						else
							fm = new Form1(seconds, cancelSpooler, AppName);
						fm.WindowState = FormWindowState.Normal;
						fm.Activate();
						// ShowDialog blocks this thread, so no other connection is accepted until
						// the dialog closes.
						fm.ShowDialog();

						// 適用一般 svr 的 cancel 及 account/password 判斷
						IsSave = false;
						// Credentials are kept for reuse only when Save was chosen; otherwise both
						// are cleared.
						if(!fm.Cancel) {
							IsSave = fm.Save;
							rtnMsg = fm.InputAccount + ";" + fm.InputPassword;

							if(IsSave) {
								LoginAccount = fm.InputAccount;
								LoginPassword = fm.InputPassword;
							} else {
								LoginAccount = "";
								LoginPassword = "";
							}

							lastSeconds = fm.LastSeconds;
						} else {
							rtnMsg = "CANCEL";
							LoginAccount = "";
							LoginPassword = "";
						}
						fm.Dispose();
					} else { // 有登入且帳密未有改變
						// Replays the saved pair without a dialog.
						rtnMsg = LoginAccount + ";" + LoginPassword;
					}

					// 專業敏捷模式，顯示工作名稱輸入窗
					if((notify == true) && (rtnMsg != "CANCEL")) {
						if(ProjectCode != "" && ApplyToAllJobs == true) { // 已有工作名稱，且要求將後續列印套用到所有未來列印工作
							rtnMsg = rtnMsg + ";" + ProjectCode;
						} else { // 尚未收到工作名稱
							// OK appends the entered code as a third field, e.g. user1;pw;P01; any
							// other result turns the whole reply into CANCEL.
							Form2 fm2 = new Form2(lastSeconds, ProjectCode);
							if(DialogResult.OK == fm2.ShowDialog())
								rtnMsg = rtnMsg + ";" + fm2.ProjectCode;
							else {
								rtnMsg = "CANCEL";
								LoginAccount = "";
								LoginPassword = "";
							}
							fm2.Dispose();
						}
					}
				}
			}
			// 登入成功訊息
			else if(message.StartsWith(LOGINOK_PREFIX) || message.StartsWith(LOGINOK_PREFIX_P)) {
                // The logout time is five digits after the prefix, the account the rest:
                // PCMLOGINOK00600user1 gives logoutSecond 600 and account user1.
                if (message.Length >= (LOGINOK_PREFIX.Length + 5))
                {
					// IsSave is cleared either way, so a mismatching account leaves IsLogin false
					// and the next open-window message shows the dialog again.
					if(!IsLogin && IsSave) { // 第一次登入時判斷是否有登入帳號/密碼
						IsSave = false;
						if (message.Remove(0, LOGINOK_PREFIX.Length + 5) == LoginAccount)
						{
							IsLogin = true;
							int logoutSecond = Convert.ToInt32(message.Substring(LOGINOK_PREFIX.Length, 5));
							FireSetLogin(LoginAccount, logoutSecond);
						}
					} else if(IsLogin) { // 登入狀態時
						int logoutSecond = Convert.ToInt32(message.Substring(LOGINOK_PREFIX.Length, 5));
						FireSetLogin(LoginAccount, logoutSecond); // 重設 login
					}

                    // Raised for the P prefix whatever the login state.
                    if (message.StartsWith(LOGINOK_PREFIX_P))
                        FireShowNotifyWindow(8000, String.Format(MLang.GetIDString("Msg17"), message.Remove(0, LOGINOK_PREFIX.Length + 5)), MLang.GetIDString("Msg15") + "\r\n\r\n"+ MLang.GetIDString("Msg30"), Color.LightCoral);
				}
			}
			// 登入失敗訊息
			else if(message.StartsWith(LOGINFL_PREFIX)) {
				// Blocks until dismissed; IsLogin itself is not changed here.
				MessageBox.Show(MLang.GetIDString("Msg09") + "\r\n" + MLang.GetIDString("Msg08"), MainForm.MainFormTitle);

				if(IsLogin)
					FireSetLogout();
			}
			// 列印份數/頁數確認、限制訊息
			else if(message.StartsWith(CONFIRM_PREFIX)) {
				string showMode="";
				// Expects a mode digit 1 or 2, then nine semicolon-separated fields; other input
				// gets no reply.
				string msg1 = message.Substring(CONFIRM_PREFIX.Length);
                if (msg1.Length > 2)
                {
					if(msg1.StartsWith("1") || msg1.StartsWith("2"))
					{	
						showMode = msg1.Substring(0,1);						
						msg1 = msg1.Substring(1);
					}
					else
						return "";
				}
				else
					return "";

				string showMsg="";
				string fileName="";
				string lmType="";
				string specialPrint="";
				string lmPages="";
				string realPages="";
				string listText="";
				string appPages="";
				string coverPages="";
				string functionType = "";

				string[] msg1Slices = msg1.Split(';');
				// Fields past the ninth are ignored.
				if(msg1Slices.Length >= 9) {
					fileName = msg1Slices[0];
					listText = msg1Slices[1];
					specialPrint = msg1Slices[2];
					lmType = msg1Slices[3];
					lmPages = msg1Slices[4];
					realPages = msg1Slices[5];
					coverPages = msg1Slices[6];
					appPages = msg1Slices[7];
					functionType = msg1Slices[8];
				}
				else
					return "";

				int modiTimes=0; // 列印倍數
				int.TryParse(appPages,out modiTimes);
				// appPages holds the extra copies, so the factor is appPages plus one and an
				// unparsable value gives one; appPages 2 with coverPages 5 gives ttlDecPages 15.
				modiTimes++;
                
				// 一般文件使用
				decimal lmPgDecPages = 0m; // 限制列印份數或頁數
				decimal realDecPages = 0m; // 已列印份數或頁數
				decimal leftDecPages = 0m; // 尚可列印份數或頁數
				decimal curDecPages = 0m; // 本次列印份數或頁數
				decimal ttlDecPages = 0m; // 本次列印份數或頁數(含倍數)
				if (listText == "1" || listText == "2") {
					decimal.TryParse(lmPages, out lmPgDecPages);
					decimal.TryParse(realPages, out realDecPages);
					// lmType 1 subtracts what was already printed: limit 100, printed 40 leaves
					// 60; otherwise the full limit counts as remaining.
					leftDecPages = (lmType == "1" ? lmPgDecPages - realDecPages : lmPgDecPages);

					decimal.TryParse(coverPages, out curDecPages);
					ttlDecPages = curDecPages * modiTimes;
				}
				
				// 機密文件使用
				int lmLType = 0; // 正文限制(-1為不限制)
				int lmLPages = 0; // 限制正文列印份數或頁數
				int lmAType = 0; // 附件限制(-1為不限制)
				int lmAPages = 0; // 限制附件列印份數或頁數
				int realLPages = 0; // 已列印正文份數或頁數
				int realAPages = 0; // 已列印附件份數或頁數
				int leftLPages = 0; // 尚可正文列印份數或頁數
				int leftAPages = 0; // 尚可附件列印份數或頁數
				int curLPages = 0; // 本次正文列印份數或頁數
				int curAPages = 0; // 本次附件列印份數或頁數
				int ttlLPages = 0; // 正文列印份數或頁數(含倍數)
				int ttlAPages = 0; // 附件列印份數或頁數(含倍數)
				if (listText == "3" || listText == "4" || listText == "5"
					|| listText == "6" || listText == "7" || listText == "8")
				{
					// lmPages is type/pages/type/pages for main text and attachment, realPages and
					// coverPages main/attachment; each must contain every part indexed below.
					string[] lm = lmPages.Split('/');
					int.TryParse(lm[0], out lmLType);
					int.TryParse(lm[1], out lmLPages);
					int.TryParse(lm[2], out lmAType);
					int.TryParse(lm[3], out lmAPages);
					string[] rl = realPages.Split('/');
					int.TryParse(rl[0], out realLPages);
					int.TryParse(rl[1], out realAPages);
					// A type of -1 leaves the remaining count at zero, and the text shows the
					// Unlimit string instead.
					if (lmLType != -1)
						leftLPages = (lmType == "1" ? lmLPages - realLPages : lmLPages);
					if (lmAType != -1)
						leftAPages = (lmType == "1" ? lmAPages - realAPages : lmAPages);
					string[] cur = coverPages.Split('/');
					int.TryParse(cur[0], out curLPages);
					int.TryParse(cur[1], out curAPages);
					ttlLPages = curLPages * modiTimes;
					ttlAPages = curAPages * modiTimes;
				}

				// 組合訊息
				string caption = String.Format(MLang.GetIDString("Msg17"), fileName);
				// The resource id is built from listText, so listText 3 looks up Limit3.
				string text = String.Format(MLang.GetIDString("Msg18"), MLang.GetIDString("Limit" + listText)) + "\r\n";

				if ((listText == "1") || (listText == "2"))
				{
					// Remaining is shown only for a cumulative limit with specialPrint 0.
					if(lmType=="1" && specialPrint=="0")
					{
						text = text + String.Format(MLang.GetIDString("Msg19"), leftDecPages.ToString(), lmPages, realPages) + "\r\n";
					}
					else
					{
						text = text + String.Format(MLang.GetIDString("Msg27"), lmPages, realPages) + "\r\n";
					}
					// A factor of one shows only this job's count; larger factors add the total
					// and the factor.
					if(modiTimes<=1)
					{
						text = text + String.Format(MLang.GetIDString("Msg20"), curDecPages.ToString()) + "\r\n";
					}
					else
					{
						text = text + String.Format(MLang.GetIDString("Msg28"), ttlDecPages.ToString(), curDecPages.ToString(), modiTimes.ToString()) + "\r\n";
					}
				}
				else if (listText == "3" || listText == "4" || listText == "5"
					|| listText == "6" || listText == "7" || listText == "8") {
					if (lmType == "1" && specialPrint == "0")
					{
						text = text + String.Format(MLang.GetIDString("Msg32"),
							(lmLType == -1 ? MLang.GetIDString("Unlimit") : leftLPages.ToString()),
							(lmAType == -1 ? MLang.GetIDString("Unlimit") : leftAPages.ToString()),
							(lmLType == -1 ? MLang.GetIDString("Unlimit") : lmLPages.ToString()),
							(lmAType == -1 ? MLang.GetIDString("Unlimit") : lmAPages.ToString()),
							 realLPages, realAPages) + "\r\n";
					}
					else
					{
						text = text + String.Format(MLang.GetIDString("Msg33"),
							(lmLType == -1 ? MLang.GetIDString("Unlimit") : lmLPages.ToString()),
							(lmAType == -1 ? MLang.GetIDString("Unlimit") : lmAPages.ToString()),
							 realLPages, realAPages) + "\r\n";
					}
					if (modiTimes <= 1)
					{
						text = text + String.Format(MLang.GetIDString("Msg34"), curLPages.ToString(), curAPages.ToString()) + "\r\n";
					}
					else
					{
						text = text + String.Format(MLang.GetIDString("Msg35"), ttlLPages.ToString(), ttlAPages.ToString(), curLPages.ToString(), curAPages.ToString(), modiTimes.ToString()) + "\r\n";
					}
						
				}

				// 雙面列印訊息
				if(specialPrint == "1") {
					text = text + MLang.GetIDString("Msg29") + "\r\n";
				}

				// 成為列印訊息
				showMsg = caption + "\r\n\r\n";
				// Doubles the line breaks for the Yes/No box only; notify windows get text
				// unchanged.
				string instruction1 = text.Replace("\r\n", "\r\n\r\n"); // 改行距
				string instruction2 = "\r\n" + MLang.GetIDString("Msg21");
				string instruction3 = "\r\n" + MLang.GetIDString("Msg22");
				string instruction4 = "\r\n" + MLang.GetIDString("Msg23");
				string instruction5 = "\r\n" + MLang.GetIDString("Msg24");
				string instruction6 = "\r\n" + MLang.GetIDString("Msg25");
				string instruction7 = "\r\n" + MLang.GetIDString("Msg26");

				// Only functionType 0 with showMode 1 asks Yes/No and returns CONFIRM or CANCEL;
				// other listed cases raise a notify window and return empty, unknown types do
				// neither.
				switch(functionType) {
					case "0": 
						if(showMode=="1")
						{
							DialogResult dr = MessageBox.Show(showMsg + instruction1 + instruction2,
								MainForm.MainFormTitle,
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Information);
							if(dr == DialogResult.No) { // 列印取消功能
								rtnMsg = "CANCEL";
							}
							else
								rtnMsg = "CONFIRM";
						}
						else 
						{
							FireShowNotifyWindow(8000, caption, text + instruction7, Color.LightGreen);
						}
						break;
					case "1":
						FireShowNotifyWindow(8000, caption, text + instruction3, Color.LightCoral);
						break;
					case "2":
						FireShowNotifyWindow(8000, caption, text + instruction4, Color.LightCoral);
						break;
					case "7":
						FireShowNotifyWindow(8000, caption, text + instruction5, Color.LightCoral);
						break;
					case "8":
						FireShowNotifyWindow(8000, caption, text + instruction6, Color.LightCoral);
						break;
				}
                
			}
			return rtnMsg;
		}
    }
}
