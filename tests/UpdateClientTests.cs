/*
 * Runs the update client's form against an UpdateServer on localhost:8090 that serves packages
 * from a per-run temp folder, with the installed product written to the registry. The static
 * constructor sets up what every test shares: the registry location, one compiled package that
 * appends a line to ran.txt each time it runs, the server with SNO-PAID eligible, and the tray
 * icon file. The instance constructor clears the stored catalog, patch history and run log. Each
 * test then starts from Install, which seeds the registry and server, and Start, which builds and
 * initialises the form.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using BRIRITOR.AutoUpdateClient.AppStore;
using BRIRITOR.AutoUpdateClient.UpdateTracker;
using BRIRITOR.AutoUpdateClient.WindowClient;
using BRIRITOR.AutoUpdateServerStub;
using Xunit;

namespace BRIRITOR.Tests
{
    public class UpdateClientTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "BRIRITOR.Tests." + Guid.NewGuid().ToString("N"));
        static readonly string RanLog = Path.Combine(Root, "ran.txt");
        static readonly string Package = Path.Combine(Root, "package.exe");
        /// <summary>
        /// Read from beside Application.StartupPath, where the tests expect the client's history of
        /// installed updates.
        /// </summary>
        static readonly string History = Application.StartupPath + "\\PatchHistory.txt";
        static readonly UpdateServer Server;

        static UpdateClientTests()
        {
            // Set before anything reads the registry, so Mono's file-based registry keeps the keys
            // Install writes under Root.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Directory.CreateDirectory(Root);
            // An update package: a program that notes that it ran.
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Package },
                "class Package { static void Main() { System.IO.File.AppendAllText(@\"" + RanLog + "\", \"ran\\n\"); } }");
            Assert.False(compiled.Errors.HasErrors);
            Server = new UpdateServer("http://localhost:8090/", Path.Combine(Root, "server"));
            Server.MarkEligible("SNO-PAID");
            // Application.StartupPath is the folder of the process's executable, which here is the
            // test runner's, so the icon is copied there from the client assembly's folder.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "BRIRITOROnlineUpdate.ico"),
                Application.StartupPath + "\\BRIRITOROnlineUpdate.ico", true);
        }

        public UpdateClientTests()
        {
            File.Delete(Application.StartupPath + "\\UpdateCatalog.xml");
            File.Delete(History);
            File.Delete(RanLog);
            Directory.SetCurrentDirectory(Root); // started from elsewhere, as an autostart does
        }

        /// <summary>
        /// The product installed up to an update, and the server's updates U1 to U3 for it.
        /// </summary>
        static void Install(string product, string installed)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\BRIRITOR\\" + product))
            {
                key.SetValue("LocalPath", Root);
                key.SetValue("UpdateID", installed);
            }
            string folder = Path.Combine(Root, "server", product);
            Directory.CreateDirectory(folder);
            // The updates are listed U1 to U3, oldest first: a product installed up to U1 is
            // offered U2 and U3, and one installed up to U3 is offered none.
            File.WriteAllText(Path.Combine(folder, "updates.txt"), "U1\tFirst\tBase\tU1.exe\nU2\tSecond\tFix A\tU2.exe\nU3\tThird\tFix B\tU3.exe\n");
            foreach (string id in new[] { "U1", "U2", "U3" })
            {
                // Every update's package is the same program, so ran.txt gains one line for each
                // package run.
                File.Copy(Package, Path.Combine(folder, id + ".exe"), true);
            }
        }

        static Form1 Start(string sno, string product)
        {
            Form1 form = new Form1 { SNO = sno, GUID = "GUID-1", ProductCode = product };
            form.init();
            return form;
        }

        static string[] Listed(Form1 form)
        {
            return Ui.Get<ListBox>(form, "uxUpdateList").Items.Cast<string>().ToArray();
        }

        static List<UpdateStatusEntity> Stored()
        {
            AppStoreMgr store = new AppStoreMgr();
            store.init();
            return store.GetCatalog();
        }

        /// <summary>
        /// A form downloading from a server that never answers.
        /// </summary>
        static Form1 StalledDownload(TcpListener silent)
        {
            silent.Start();
            Form1 form = Start("SNO-PAID", "NOT-INSTALLED");
            // The added item sits only in the form's catalog; its URL points at the silent
            // listener on 8091, not at the server on 8090.
            Ui.Get<AppStoreMgr>(form, "appStoreMgr").addItem(new UpdateStatusEntity { UpdateID = "U9", DownloadURL = "http://localhost:8091/" });
            Ui.Call(form, "uxStart_Click", null, EventArgs.Empty);
            Thread.Sleep(500);
            // The thread is still alive after 500 ms because the listener accepts the connection
            // but never answers.
            Assert.True(Ui.Get<Thread>(form, "downloadThread").IsAlive);
            return form;
        }

        [Fact]
        public void StartListsNewerUpdatesAndStoresThemOnce()
        {
            Install("P1", "U1");
            Form1 first = Start("SNO-PAID", "P1");
            Assert.Equal(new[] { "U2 : Second (Fix A)", "U3 : Third (Fix B)" }, Listed(first));
            Assert.True(Ui.Get<NotifyIcon>(first, "notifyIcon1").Visible);
            Assert.Equal(2, Stored().Count);

            // A second start reads the stored catalog and asks the server again; the same two
            // lines and two stored entries show that nothing was added twice.
            Form1 second = Start("SNO-PAID", "P1");
            Assert.Equal(Listed(first), Listed(second));
            Assert.Equal(2, Stored().Count);
        }

        /// <summary>
        /// The first row is paid but already at U3, so nothing is newer; the second uses a serial
        /// number the server does not mark eligible.
        /// </summary>
        [Theory]
        [InlineData("SNO-PAID", "U3", "No Update Available")]
        [InlineData("SNO-FREE", "U1", "You are not eligible for update")]
        public void NothingToInstallDisablesStartAndStop(string sno, string installed, string message)
        {
            Install("P2", installed);
            Form1 form = Start(sno, "P2");
            Assert.Empty(Listed(form));
            Assert.Equal(message, Ui.Get<TextBox>(form, "uxMessageArea").Text);
            Assert.False(Ui.Get<Button>(form, "uxStart").Enabled);
            Assert.False(Ui.Get<Button>(form, "uxStop").Enabled);
        }

        [Fact]
        public void StartInstallsEachUpdateInTurn()
        {
            Install("P3", "U1");
            Form1 form = Start("SNO-PAID", "P3");
            // The done test keeps pumping messages until the first box appears, since the install
            // runs on another thread.
            List<string> shown = Ui.MessageBoxes(() => Ui.Call(form, "uxStart_Click", null, EventArgs.Empty), texts => texts.Count > 0);
            Assert.Equal(new[] { "Download Completed" }, shown);
            Assert.Equal(2, File.ReadAllLines(RanLog).Length);
            string[] history = File.ReadAllLines(History);
            Assert.EndsWith(":U2:Second:Fix A", history[0]);
            // The expected history lines for U2 and U3 are the first and the third.
            Assert.EndsWith(":U3:Third:Fix B", history[2]);
            Assert.Empty(Stored());
        }

        [Fact]
        public void PackageWithWrongChecksumIsNotRun()
        {
            Install("P4", "U2");
            Form1 form = Start("SNO-PAID", "P4");
            // The package is changed after Start, so the catalog already holds the checksum of the
            // unchanged file and the download no longer matches it.
            File.AppendAllText(Path.Combine(Root, "server", "P4", "U3.exe"), "changed");
            Assert.Equal(new[] { "Checksum Mismatch : Third" },
                Ui.MessageBoxes(() => Ui.Call(form, "uxStart_Click", null, EventArgs.Empty), texts => texts.Count > 0));
            // Waiting for the thread ensures nothing more runs before the checks below.
            Ui.Get<Thread>(form, "downloadThread").Join();
            Assert.False(File.Exists(RanLog));
            Assert.False(File.Exists(History));
            // The update whose package was refused stays in the stored catalog.
            Assert.Equal("U3", Stored().Single().UpdateID);
        }

        [Fact]
        public void StopEndsTheDownloadAndEnablesStart()
        {
            // Port 8091 is taken by a listener that never replies, separate from the server's
            // 8090.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 8091);
            Form1 form = StalledDownload(silent);
            Ui.Call(form, "uxStop_Click", null, EventArgs.Empty);
            Assert.True(Ui.Get<Thread>(form, "downloadThread").Join(5000));
            Assert.True(Ui.Get<Button>(form, "uxStart").Enabled);
            silent.Stop();
        }

        [Fact]
        public void CloseEndsTheDownloadAndRemovesTheTrayIcon()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 8091);
            Form1 form = StalledDownload(silent);
            form.Show();
            form.Close();
            Application.DoEvents(); // takes the quit that ExitThread posts, as the program's message loop does
            Assert.True(Ui.Get<Thread>(form, "downloadThread").Join(5000));
            Assert.False(Ui.Get<NotifyIcon>(form, "notifyIcon1").Visible);
            silent.Stop();
        }

        [Fact]
        public void TrayIconAndBalloonShowTheWindow()
        {
            Form1 form = Start("SNO-PAID", "NOT-INSTALLED");
            Ui.Call(form, "notifyIcon1_Click", null, EventArgs.Empty);
            Assert.True(form.Visible);
            form.Hide();
            Ui.Call(form, "notifyIcon1_BalloonTipClicked", null, EventArgs.Empty);
            Assert.True(form.Visible);
        }

        [Fact]
        public void LicenceSyncIsRefused()
        {
            Form1 form = Start("SNO-PAID", "NOT-INSTALLED");
            // UpdateServer always refuses licence sync, so the expected message is False.
            Assert.Equal(new[] { "False" }, Ui.MessageBoxes(() => Ui.Call(form, "button1_Click", null, EventArgs.Empty)));
        }
    }
}
