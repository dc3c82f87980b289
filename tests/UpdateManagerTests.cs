/*
 * Runs UpdateManager.CheckForUpdatesAsync against a local VpnServer and records which message
 * boxes appear, what gets downloaded, whether logout is posted and how the window closes. All
 * tests share static state: one server, one STA thread that runs queued UI work, and the boxes,
 * closed and check fields that Check fills in.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VPNClientApp.Stubs;
using Xunit;

namespace VPNClientApp.Tests
{
    public class UpdateManagerTests
    {
        private static readonly VpnServer server = new VpnServer(18431) { ReleaseNotes = "إصلاحات" };
        /// <summary>
        /// Work queued here runs in order on the single STA thread started below, which WinForms
        /// needs for its forms and message loop.
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        private static readonly string installer = Path.GetTempPath() + "DorroLorVPN_Setup_1.0.3.exe";
        private static List<string> boxes;
        private static CloseReason? closed;
        private static Task check;

        static UpdateManagerTests()
        {
            Environment.SetEnvironmentVariable("VPN_SERVER_URL", "http://127.0.0.1:18431");
            server.Start();
            var thread = new Thread(() => { foreach (var work in uiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// xUnit creates a new instance for every test, so this puts the shared server back to its
        /// defaults and removes any installer left by an earlier test.
        /// </summary>
        public UpdateManagerTests()
        {
            server.Version = "1.0.3";
            server.InstallerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Installer.exe");
            server.Logouts = 0;
            server.DownloadUrl = null;
            File.Delete(installer);
        }

        private static void Check(DialogResult answer)
        {
            boxes = new List<string>();
            check = null;
            var done = new ManualResetEventSlim();
            uiWork.Add(() =>
            {
                var window = new Form();
                var timer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
                // Every 50 ms, any open form that has a private msgbox_text field counts as a
                // message box: its title and text are recorded, and setting DialogResult closes it
                // with the chosen answer. The window closes only once the check has completed, and
                // check stays null until Shown fires.
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null) continue;
                        boxes.Add(box.Text + "\n" + text.GetValue(box));
                        box.DialogResult = answer;
                    }
                    if (check?.IsCompleted == true) window.Close();
                };
                window.FormClosing += (s, e) => closed = e.CloseReason;
                window.Shown += (s, e) => check = UpdateManager.CheckForUpdatesAsync();
                Application.Run(window);
                timer.Dispose();
                done.Set();
            });
            // Application.Run returns only when the window closes, whether by the timer or by the
            // code under test, so done marks the end of the whole check; the wait gives up after
            // 30 s.
            Assert.True(done.Wait(30000));
        }

        [Fact]
        public void NewerVersionIsOfferedAndNoDownloadsNothing()
        {
            Check(DialogResult.No);
            var box = Assert.Single(boxes);
            Assert.Contains("1.0.3", box);
            Assert.Contains("إصلاحات", box);
            Assert.False(File.Exists(installer));
        }

        [Fact]
        public void NothingIsOfferedWithoutANewerVersion()
        {
            // Each case must end with no box and no fault: a version equal to the current one, a
            // malformed one, an empty one, and a null one with the server stopped.
            foreach (var version in new[] { UpdateManager.CURRENT_VERSION, "1.x", "", null })
            {
                server.Version = version;
                if (version == null) server.Stop();
                Check(DialogResult.Yes);
                Assert.Empty(boxes);
                Assert.False(check.IsFaulted);
            }
            server.Start();
        }

        [Fact]
        public void YesInstallsLogsOutAndExits()
        {
            Check(DialogResult.Yes);
            Assert.Equal(File.ReadAllBytes(server.InstallerPath), File.ReadAllBytes(installer));
            Assert.Equal(1, server.Logouts);
            // ApplicationExitCall shows the window closed through Application.Exit rather than
            // through the timer's Close.
            Assert.Equal(CloseReason.ApplicationExitCall, closed);
        }

        [Fact]
        public void FailedDownloadOrStartShowsTheError()
        {
            // The second server keeps the real installer, while the shared server now serves an
            // empty temp file. With a null url the stub builds the link from the request host, so
            // that empty file is what gets fetched, and the missing path gets a 404.
            new VpnServer(18432) { InstallerPath = server.InstallerPath }.Start();
            server.InstallerPath = Path.GetTempFileName();
            foreach (var url in new[] { "http://127.0.0.1:18431/missing", null, "http://127.0.0.1:18432/setup.exe" })
            {
                server.DownloadUrl = url;
                Check(DialogResult.Yes);
                Assert.StartsWith("خطأ", boxes.Last());
                Assert.Equal(0, server.Logouts);
            }
        }
    }
}
