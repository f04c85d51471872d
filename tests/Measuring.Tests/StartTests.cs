using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Measuring.Tests
{
    /// <summary>
    /// The measuring side's start (T-MOS.exe): MainBLL.InitialAsync reaches the licence check
    /// (ReadAuthority → GetAuthorityBLL, readers from DIC), which finds no dongle and stops the start.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void The_start_stops_at_the_licence_check_with_NotUsePermission()
        {
            var dir = System.AppDomain.CurrentDomain.BaseDirectory;
            File.Delete(Path.Combine(dir, "ServiceInfo.ini")); // left by the API tests that read the service's settings
            var psi = new ProcessStartInfo("mono", "T-MOS.exe")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                var output = p.StandardOutput.ReadToEnd();
                var errors = p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(50000));
                Assert.Equal("", errors);
                Assert.Equal(1, p.ExitCode);
                var lines = output.Trim().Split('\n');
                Assert.Equal("NotUsePermission", lines[lines.Length - 1].Trim());
                // the start read its service ini on the way (the kernel32 stand-in) and went no further
                Assert.True(File.Exists(Path.Combine(dir, "服务信息.ini")));
                Assert.False(File.Exists(Path.Combine(dir, "ServiceInfo.ini")));
            }
        }
    }
}
