/*
 * Starts one MainForm per instance on its own STA thread in a fresh temporary folder, then waits
 * until the form accepts TCP connections on port 38001. Tests can then send messages, find dialogs
 * and press their buttons, and read non-public fields by reflection, reaching the UI through
 * Invoke or BeginInvoke. Dispose must end each instance before the next one starts, because PATH,
 * the current directory and the port are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrintLogin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    // Runs PrintLogin's MainForm as Program.Main does, in a working folder holding the Lang files and
    // argument.config, with stubs/net first on PATH; the print server's part is played over 127.0.0.1:38001.
    internal sealed class App : IDisposable
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public readonly string Dir;
        public MainForm Form;
        private readonly Thread ui;

        public App(string config) : this(NewDir(config)) { }

        static App()
        {
            // Runs once, before any App exists, putting that folder first on the process PATH.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "net") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public App(DirectoryInfo dir)
        {
            Dir = dir.FullName;
            // This is process-wide, so relative file paths used by the form resolve against this
            // folder.
            Environment.CurrentDirectory = Dir;
            var created = new ManualResetEvent(false);
            Exception failed = null;
            ui = new Thread(() =>
            {
                // The form is built on the UI thread so that its handle and timers belong to that
                // thread; a constructor failure is handed back and rethrown below.
                try { Form = new MainForm(); }
                catch (Exception e) { failed = e; }
                created.Set();
                if (failed == null) Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            created.WaitOne();
            if (failed != null) throw new Exception("MainForm failed to start", failed);
            // A successful connect shows the listener is up; Until retries every 100 ms for up to
            // 20 s.
            Until(() => { try { new TcpClient("127.0.0.1", 38001).Close(); return true; } catch (SocketException) { return false; } });
        }

        public static DirectoryInfo NewDir(string config)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "printlogin-" + Guid.NewGuid().ToString("N")));
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang"), "*", SearchOption.AllDirectories))
            {
                // Keeps one folder level: Base/Lang/en/x.txt becomes Dir/Lang/en/x.txt.
                var target = Path.Combine(dir.FullName, "Lang", Path.GetFileName(Path.GetDirectoryName(file)), Path.GetFileName(file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.WriteAllText(Path.Combine(dir.FullName, "argument.config"), config);
            return dir;
        }

        public string Config { get { return File.ReadAllText(Path.Combine(Dir, "argument.config")); } }

        public static Task<string> Send(string message)
        {
            return Task.Run(() =>
            {
                using (var client = new TcpClient("127.0.0.1", 38001))
                {
                    var stream = client.GetStream();
                    var bytes = Encoding.UTF8.GetBytes(message);
                    stream.Write(bytes, 0, bytes.Length);
                    var reply = new byte[256];
                    // Each message opens a new connection; the reply is whatever a single Read
                    // returns, at most 256 bytes, or an empty string if the server closes first.
                    return Encoding.UTF8.GetString(reply, 0, stream.Read(reply, 0, reply.Length));
                }
            });
        }

        public static string Reply(Task<string> sent)
        {
            Assert.True(sent.Wait(20000), "no reply");
            return sent.Result;
        }

        public static T Until<T>(Func<T> get)
        {
            for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(100))
            {
                var value = get();
                // Any non-null value except false ends the wait, so a bool check waits for true
                // and a reference result waits for non-null.
                if (value != null && !value.Equals(false)) return value;
            }
            throw new TimeoutException();
        }

        public static Form[] OpenForms()
        {
            // Reading OpenForms from the test thread can throw while the UI thread changes the
            // collection; returning an empty array lets Until try again.
            try { return Application.OpenForms.Cast<Form>().Where(f => f.Visible && !f.IsDisposed).ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }

        public static T Dialog<T>() where T : Form
        {
            return Until(() => OpenForms().OfType<T>().FirstOrDefault());
        }

        // Mono's MessageBox is a Form of its own; it is answered by the button with the given text.
        public static void AnswerMessageBox(string button)
        {
            var box = Until(() => OpenForms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
            box.Invoke((MethodInvoker)(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads instance fields of any visibility; the name must match a field exactly.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        // Runs on the thread that owns the control; the clicks are posted, as a dialog they open blocks.
        public static void On(Control control, Action action) { control.Invoke(action); }
        public static void Click(Form form, string button) { form.BeginInvoke((MethodInvoker)(() => Field<Button>(form, button).PerformClick())); }
        /// <summary>
        /// Posted like Click, so a menu item that opens a modal dialog does not block the test.
        /// </summary>
        public void Menu(string item) { Form.BeginInvoke((MethodInvoker)(() => Field<ToolStripItem>(Form, item).PerformClick())); }

        private static string FindRoot(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "Security.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        // Closes what a failed test left open, then leaves through the tray's Exit, which stops the listener.
        public void Dispose()
        {
            foreach (var dialog in OpenForms().Where(f => f != Form))
                try { dialog.Invoke((MethodInvoker)dialog.Close); } catch (Exception) { }
            // Invoke needs the window handle, which may not exist yet if a test failed early.
            Until(() => Form.IsHandleCreated);
            Form.Invoke((MethodInvoker)(() => Field<ToolStripItem>(Form, "tsmiExit").PerformClick()));
            // Join returns once Application.Run ends on the UI thread.
            Assert.True(ui.Join(20000), "PrintLogin did not exit");
        }
    }
}
