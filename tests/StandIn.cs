/*
 * Shared xUnit fixture and helpers that drive WinForms dialogs with no one at the keyboard. The
 * constructor finds the solution folder and deletes the files Mtd points to. It then starts a
 * server process on Port with a new temporary database file and the language script. DbCollection
 * hands one instance to every class in the "db" collection, and Dispose stops the process. Use,
 * LogIn and CloseMessageBoxes show a dialog modally, act on it from its Shown event and collect
 * message texts on a timer. Parallel runs are off because Mtd's static fields are shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using UserAuthority.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UserAuthority.Tests
{
    /// <summary>Starts the SQL Server stand-in on a fresh database, with the language script, once for all tests.</summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// The fixed port the server process is told to listen on and the readiness probe connects
        /// to.
        /// </summary>
        public const int Port = 14331;
        Process server;
        string db;

        public StandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent directories until one holds UserAuthority.sln. TrimEnd('/') stops
            // GetDirectoryName from returning the same folder for a path ending in a slash. If no
            // folder matches, the walk ends in an exception.
            while (!File.Exists(Path.Combine(root, "UserAuthority.sln"))) { root = Path.GetDirectoryName(root.TrimEnd('/')); }
            // File.Delete does nothing for a missing file. Clearing these files makes the first
            // start of the code under test write them anew.
            foreach (string f in new[] { Mtd.xmlFilePathMenu, Mtd.xmlFilePathAuthority, Mtd.xmlFilePathMenuAuth, Mtd.filePathWordBank, Mtd.filePathMapping }) { File.Delete(f); }
            // A GUID in the name gives each run its own database file.
            db = Path.Combine(Path.GetTempPath(), "userauthority-tests-" + Guid.NewGuid().ToString("N") + ".db");
            string dll = Path.Combine(root, "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll");
            // Arguments in order are the server dll, the port, the database file and the language
            // script, each path quoted so spaces survive.
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\" \"{3}\"", dll, Port, db, Path.Combine(root, "sql/LanguageDB.sql"))) { UseShellExecute = false });
            // Up to 300 tries 100 ms apart, so about 30 seconds, before giving up.
            for (int i = 0; i < 300; i++)
            {
                // An accepted connection means the server is listening, so the constructor
                // returns.
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("the SQL Server stand-in did not start");
        }

        public void Dispose()
        {
            // Kill is only called on a live process, and WaitForExit makes sure the file is
            // released before it is deleted.
            if (!server.HasExited) { server.Kill(); server.WaitForExit(); }
            File.Delete(db);
        }

        /// <summary>Shows the dialog, runs act once it is shown, then closes it if act left it open; returns the message boxes' texts.</summary>
        public static System.Collections.Generic.List<string> Use(Form form, Action<Form> act)
        {
            // The handler is attached before ShowDialog, so act runs on the UI thread with the
            // form fully shown.
            form.Shown += (s, e) =>
            {
                act(form);
                // If act set a DialogResult, for example through an OK button, ShowDialog ends by
                // itself. Otherwise the form is closed here so ShowDialog returns.
                if (form.DialogResult == DialogResult.None) { form.Close(); }
            };
            return CloseMessageBoxes(() => form.ShowDialog());
        }

        /// <summary>Logs in through the login dialog, remembering the name only.</summary>
        public static System.Collections.Generic.List<string> LogIn(UserAuthority.FormsStyle2.frm_LoginComboBox frm, string name, string password)
        {
            // Cleared first so a refused login leaves it empty rather than holding an earlier
            // test's user.
            Mtd.UserName = string.Empty;
            return Use(frm, f =>
            {
                Find<ComboBox>(f, "cbUserName").Text = name;
                Find<TextBox>(f, "txtPassword").Text = password;
                Find<CheckBox>(f, "chkRememberUser").Checked = true;
                Find<CheckBox>(f, "chkRememberPassword").Checked = false;
                Find<Button>(f, "btnOK").PerformClick();
            });
        }

        /// <summary>The menus a role holds, in order.</summary>
        public static string[] Menus(string role)
        {
            return new UserAuthority.BLL.B_Auth().GetRoleAuthMenuByRole(role).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["MenuNo"]).OrderBy(m => m).ToArray();
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too and takes the first match. It throws if no control has
            // that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Shows a modal dialog and answers the message boxes it opens, one each in turn; returns their texts.</summary>
        public static System.Collections.Generic.List<string> CloseMessageBoxes(Action show)
        {
            var texts = new System.Collections.Generic.List<string>();
            // A WinForms timer ticks on the UI thread, and it keeps ticking inside the modal loops
            // of ShowDialog and of any message box.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied because closing forms changes Application.OpenForms during
                // the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // A form counts as a message box only if its type has a private instance field
                    // named msgbox_text. Its value becomes the recorded text.
                    var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    // Texts are recorded in the order the boxes are closed, one box per form per
                    // 50 ms tick.
                    if (field != null) { texts.Add((string)field.GetValue(f)); f.Close(); }
                }
            };
            timer.Start();
            // The finally block stops the timer even when showing the dialog throws, so it cannot
            // fire during later tests.
            try { show(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }
    }

    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<StandIn> { }
}
