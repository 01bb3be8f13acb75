/*
 * End-to-end tests that start the PrintLogin tray program through the App harness with a given
 * config text. Each test sends "PCM..." messages, handles the dialogs that appear, and checks the
 * reply string, the tray text or the config written back. Send returns a pending request. Reply
 * takes that request and waits for the answer, so a dialog can be handled between the two calls.
 * Dialog waits for a form, On runs code on a form's thread, and Until polls until a condition
 * holds.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrintLogin;
using TestNotifyWindow;
using Xunit;
using static Security.Tests.App;

namespace Security.Tests
{
    public class PrintLoginTests
    {
        /// <summary>
        /// Sets English so that captions and message texts can be compared with fixed English
        /// strings.
        /// </summary>
        const string English = "[Language]\nLang=EN\n";

        [Fact]
        public void StartTakesTheConfigAndLogsOnTheShare()
        {
            // With UseOriginalAccount=True and a NetUse section, the open request is answered at
            // once with "[X];" and no login dialog is shown.
            using (var app = new App("[General]\nUseOriginalAccount=True\n[Language]\nLang=EN\n[NetUse]\nIP=\\\\127.0.0.1\\share\nUserName=bob\nPassword=pw1\n"))
            {
                Assert.Equal("[X];", Reply(Send("PCMOPENWNA000300Word")));
                Assert.Equal("&Settings...", Field<ToolStripItem>(app.Form, "tsmiSettings").Text);
                // The share login is read from net-use.log in the working directory, which is
                // polled because it may not exist yet.
                var log = Until(() => File.Exists("net-use.log") ? File.ReadAllText("net-use.log") : null);
                // The password comes before /user: and the account name.
                Assert.Contains("127.0.0.1\\share pw1 /user:bob", log);
            }
        }

        [Fact]
        public void SavedLoginServesLaterJobsUntilLogout()
        {
            using (var app = new App(English))
            {
                var sent = Send("PCMOPENWNA000300Word");
                var login = Dialog<Form1>();
                Assert.Equal("Print job: Word", Field<Label>(login, "lblAppName").Text);
                On(login, () =>
                {
                    Field<TextBox>(login, "txtAccount").Text = "alice";
                    Field<TextBox>(login, "txtPassword").Text = "pw";
                    Field<CheckBox>(login, "chkSave").Checked = true;
                });
                Click(login, "btnOK");
                var password = Global.EncryptText("pw");
                Assert.NotEqual("pw", password);
                // The reply is "account;password", with the password encrypted rather than in
                // plain text.
                Assert.Equal("alice;" + password, Reply(sent));

                // A LOGINOK message carrying the name gets an empty reply, and the tray text then
                // shows that name.
                Assert.Equal("", Reply(Send("PCMLOGINOK03600alice")));
                Until(() => Field<NotifyIcon>(app.Form, "ntfMinimize").Text.Contains("alice"));
                // While that login is held, a later open request is answered with the same account
                // and no dialog.
                Assert.Equal("alice;" + password, Reply(Send("PCMOPENWND000300Excel")));

                app.Menu("tsmiLogout");
                // Logging out asks for confirmation; only after OK does the name leave the tray
                // text.
                AnswerMessageBox("OK");
                Until(() => !Field<NotifyIcon>(app.Form, "ntfMinimize").Text.Contains("alice"));
                sent = Send("PCMOPENWND000300Excel");
                // With no held login, the dialog comes back, and Cancel makes the reply "CANCEL".
                Click(Dialog<Form1>(), "btnCancel");
                Assert.Equal("CANCEL", Reply(sent));
            }
        }

        [Fact]
        public void LoginDialogCancelsWhenTimeRunsOut()
        {
            // This request differs from the others only in the digits before the app name. Nobody
            // touches the dialog, so the reply "CANCEL" comes without any input.
            using (new App(English))
                Assert.Equal("CANCEL", Reply(Send("PCMOPENWND000021Word")));
        }

        [Fact]
        public void ProjectCodeDialogTakesDigitsOnly()
        {
            using (new App("[ProjectMode]\nProjectCode=5\n" + English))
            {
                // In this request the project code dialog follows the login dialog, and it starts
                // with ProjectCode=5 from the config.
                var sent = Send("PCMOPENWPD000300Word");
                Click(Dialog<Form1>(), "btnOK");
                var code = Dialog<Form2>();
                Assert.Equal("5", Field<TextBox>(code, "txtProjectCode").Text);
                On(code, () => Field<TextBox>(code, "txtProjectCode").Text = "12A");
                Click(code, "btnOK");
                AnswerMessageBox("OK");
                // After the rejected code, no reply arrives within 500 ms and the code dialog
                // stays open for another try.
                Assert.False(sent.Wait(500));
                Assert.Contains(code, OpenForms());
                On(code, () => Field<TextBox>(code, "txtProjectCode").Text = "77");
                Click(code, "btnOK");
                // With the account left empty, the reply has three fields: an empty account, the
                // encrypted empty password, then the code.
                Assert.Equal(";" + Global.EncryptText("") + ";77", Reply(sent));
            }
        }

        [Fact]
        public void SettingsAreSavedUsedAndReadAfterRestart()
        {
            DirectoryInfo dir;
            using (var app = new App(English))
            {
                app.Menu("tsmiSettings");
                var settings = Dialog<SettingsForm>();
                On(settings, () =>
                {
                    Field<CheckBox>(settings, "chkPresetLoginAccount").Checked = true;
                    Field<TextBox>(settings, "txtPresetAct").Text = "alice";
                    Field<TextBox>(settings, "txtPresetPwd").Text = "pw";
                    Field<TextBox>(settings, "txtProjectCode").Text = "123";
                    Field<CheckBox>(settings, "chkApplyToAllJobs").Checked = true;
                });
                Click(settings, "btnOK");
                // Waits until the settings form has closed, so the saved values are in effect
                // before the next request.
                Until(() => !Field<bool>(app.Form, "bSettingsFormVisible"));
                // The preset account and code answer this request without any dialog.
                Assert.Equal("alice;" + Global.EncryptText("pw") + ";123", Reply(Send("PCMOPENWPA000300Word")));
                // Saving a preset account writes UseOriginalAccount=False.
                Assert.Contains("UseOriginalAccount=False", app.Config);
                Assert.Contains("ProjectCode=123", app.Config);
                Assert.Contains("ApplyToAllJobs=True", app.Config);
                dir = new DirectoryInfo(app.Dir);
            }
            // Restarts from the same directory, so the config written above is read back in.
            using (new App(dir))
            {
                var sent = Send("PCMOPENWPD000300Word");
                Click(Dialog<Form1>(), "btnOK");
                // After the restart, code 123 comes back from the saved config even though the
                // login dialog is answered with an empty account.
                Assert.Equal(";" + Global.EncryptText("") + ";123", Reply(sent));
            }
        }

        [Fact]
        public void ConfirmFailureAndNoticeMessagesShow()
        {
            using (new App(English))
            {
                // A CONFIRM1 request blocks on a Yes/No box: Yes gives "CONFIRM" and No gives
                // "CANCEL".
                var sent = Send("PCMCONFIRM1report.doc;1;0;1;10;3;2;0;0");
                AnswerMessageBox("Yes");
                Assert.Equal("CONFIRM", Reply(sent));
                sent = Send("PCMCONFIRM1report.doc;1;0;1;10;3;2;0;0");
                AnswerMessageBox("No");
                Assert.Equal("CANCEL", Reply(sent));

                // 100 characters of 3 UTF-8 bytes each make 300 bytes, and the notice title must
                // still hold the whole name.
                var name = string.Concat(Enumerable.Repeat("機密報告", 25)) + ".doc"; // over 256 bytes
                // A CONFIRM2 request is answered at once with an empty reply and shows a notice
                // window instead.
                Assert.Equal("", Reply(Send("PCMCONFIRM2" + name + ";3;0;1;-1/0/1/5;2/3;1/1;1;1")));
                var notice = Dialog<NotifyWindow>();
                Assert.Equal("Print job: " + name, notice.Title);
                Assert.Contains("Left: body unlimited, attachment 2 (limit unlimited/5, printed 2/3)", notice.Text);
                Assert.Contains("This job: body 2, attachment 2 (1/1 x 2)", notice.Text);
                Assert.Contains("exceeds your limit", notice.Text);

                // A LOGINFL request shows a message box and replies with an empty string once the
                // box is closed.
                sent = Send("PCMLOGINFL");
                AnswerMessageBox("OK");
                Assert.Equal("", Reply(sent));
                Assert.Equal("", Reply(Send("PCMLOGINPK03600bob")));
                // A LOGINPK request carrying a name opens a notice whose title contains that name.
                Assert.Contains("Login succeeded.", Until(() => OpenForms().OfType<NotifyWindow>().FirstOrDefault(n => n.Title.Contains("bob"))).Text);
            }
        }

        [Fact]
        public void TrayDoubleClickOpensSettings()
        {
            using (var app = new App(English))
            {
                var tray = Field<NotifyIcon>(app.Form, "ntfMinimize");
                // NotifyIcon has no public way to raise a double-click, so the protected handler
                // is reached by reflection.
                var doubleClick = typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // BeginInvoke queues the call on the form's thread without waiting, so the test
                // can go on and handle the settings dialog it opens.
                app.Form.BeginInvoke((MethodInvoker)(() => doubleClick.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) })));
                Click(Dialog<SettingsForm>(), "btnCancel");
                Until(() => !Field<bool>(app.Form, "bSettingsFormVisible"));
                // Cancelling writes no ProjectMode section to the config.
                Assert.DoesNotContain("ProjectMode", app.Config);
            }
        }

        [Fact]
        public void LanguageMenuSwitchesAndSaves()
        {
            // An empty config sets no language, so the menu texts start out in a language other
            // than English.
            using (var app = new App(""))
            {
                var languages = Field<ToolStripMenuItem>(app.Form, "tsmiLanguage");
                Assert.Equal(new[] { "English", "繁體中文" }, languages.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).OrderBy(t => t).ToArray());
                Assert.NotEqual("&Settings...", Field<ToolStripItem>(app.Form, "tsmiSettings").Text);
                // Language items are found by their Tag code, and the click runs on the form's
                // thread so the texts switch before the next check.
                On(app.Form, () => languages.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == "EN").PerformClick());
                Assert.Equal("&Settings...", Field<ToolStripItem>(app.Form, "tsmiSettings").Text);
                Assert.Contains("Lang=EN", app.Config);
            }
        }
    }
}
