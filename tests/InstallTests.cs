/*
 * Runs the install flow end to end. Clicking Install must download the installer into the temp
 * folder, byte for byte equal to the served file, and start it, which writes an .args file. A
 * failed download must leave no .args file. The private static GetVersionInfo must read the
 * version from either a bare line or a VERSION: field.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyvaDor;
using Xunit;

namespace SyvaDor.Tests
{
    // Runs against the download server stand-in that stubs/serve starts
    public class InstallTests
    {
        private const string URL = "https://download.dorvalin.example/products/desktop/win/32/";
        private static readonly string sInstaller = Path.GetTempPath() + "DorvalinInstaller.exe";
        private static readonly string sInstallerArgs = sInstaller + ".args";

        public InstallTests()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Environment.GetEnvironmentVariable("DOWNLOAD_SERVER_PROXY"));
            // The constructor runs before every test, so files left over from an earlier test or
            // run cannot make the asserts pass.
            File.Delete(sInstaller);
            File.Delete(sInstallerArgs);
        }

        [Fact]
        public void Install_DownloadsAndStartsInstaller()
        {
            Form1 form = new Form1();
            form.Shown += (sender, e) => Form1Tests.GetButton(form, "Install").PerformClick();
            Application.Run(form);

            // Climbs four directories from the test output folder to the repository's stubs/www
            // tree.
            string sServed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/www/products/desktop/win/32/exselodesktop-win32.exe");
            Assert.Equal(File.ReadAllBytes(sServed), File.ReadAllBytes(sInstaller));
            // Polls up to 100 times at 100 ms, about 10 seconds, for the started installer to
            // write its arguments.
            for (int i = 0; i < 100 && !File.Exists(sInstallerArgs); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(sInstallerArgs));
        }

        [Fact]
        public void FailedDownload_ExitsWithoutInstaller()
        {
            Form1 form = new Form1();
            form.Shown += (sender, e) => Form1.DownloadDorvalinDesktopInBackground(URL + "missing.exe");
            Application.Run(form);

            // Gives a late-started installer a second to write its file before its absence is
            // asserted.
            Thread.Sleep(1000);
            Assert.False(File.Exists(sInstallerArgs));
        }

        [Theory]
        [InlineData("5.3.1.0\r\n")]
        [InlineData("Product: Dorvalin Desktop\r\nVERSION: 5.3.1.0\r\nPlatform: win32\r\n")]
        public void GetVersionInfo_ReadsVersion(string sData)
        {
            // The second slot receives the ref or out result, which reflection copies back into
            // args[1].
            object[] args = { sData, "" };
            typeof(Form1).GetMethod("GetVersionInfo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            Assert.Equal("5.3.1.0", args[1]);
        }
    }
}
