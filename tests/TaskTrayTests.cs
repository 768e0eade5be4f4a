/*
 * Two xunit tests of CheckProcess.CheckClientServiceProcess, using a logger and port taken from
 * the settings file. The first runs a copy of /bin/sleep under the service's name and expects the
 * check to report it running. The second expects no service at first, asks the check to start one,
 * then polls the configured port until it answers. Both end by killing what they started, so later
 * runs begin with no service running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Module.Setting;
using TaskTray.Util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 006's CheckProcess: finds the service by its process name, and starts the one beside the
    /// tray (here the test's output folder) when it is not running.
    /// </summary>
    [Collection("Settings")]
    public class TaskTrayTests
    {
        /// <summary>
        /// Loaded from the ini in the test output folder; supplies the logger and the port polled
        /// below.
        /// </summary>
        private readonly Settings settings = new Settings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SDPClient.ini"));

        [Fact]
        public void FindsARunningServiceByName()
        {
            // Any program whose image is named after the service counts as the service.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tasktray_" + Guid.NewGuid().ToString("N"))).FullName;
            string image = Path.Combine(dir, "SDPClientService");
            // A real, idle process whose image name matches the service; needs a Unix host.
            File.Copy("/bin/sleep", image);
            using (Process process = Process.Start(new ProcessStartInfo(image, "30") { UseShellExecute = false }))
            {
                try
                {
                    Thread.Sleep(300);
                    // Passing false checks without starting anything, as the second test's first
                    // assertion shows.
                    Assert.True(CheckProcess.CheckClientServiceProcess(settings.GetLogger(), false));
                }
                finally
                {
                    // Waiting for exit makes sure the process has ended before its folder is
                    // deleted.
                    process.Kill();
                    process.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void StartsTheServiceWhenItIsNotRunning()
        {
            // Precondition: no service is running yet.
            Assert.False(CheckProcess.CheckClientServiceProcess(settings.GetLogger(), false));
            try
            {
                Assert.True(CheckProcess.CheckClientServiceProcess(settings.GetLogger(), true));

                string locale = "http://localhost:" + settings.GetProperty<int>(Module.Constants.C_PROPERTY_PORT_NO) + "/locale";
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
                {
                    bool answered = false;
                    // Up to 40 attempts; each thrown failure (refused connection or 2 s timeout)
                    // waits 500 ms before retrying.
                    for (int i = 0; i < 40 && !answered; i++)
                    {
                        try
                        {
                            answered = client.GetAsync(locale).Result.IsSuccessStatusCode;
                        }
                        catch (AggregateException)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    Assert.True(answered);
                }
            }
            finally
            {
                // Under Mono the started service runs as mono-sgen: find the one started here by its command line.
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SDPClientService.exe");
                // The pid comes from the /proc directory name; entries that fail to parse or
                // vanish are ignored by the catch.
                foreach (string cmdline in Directory.GetDirectories("/proc").Select(d => Path.Combine(d, "cmdline")).Where(File.Exists))
                {
                    try
                    {
                        if (File.ReadAllText(cmdline).Contains(exe))
                            Process.GetProcessById(int.Parse(Path.GetFileName(Path.GetDirectoryName(cmdline)))).Kill();
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
