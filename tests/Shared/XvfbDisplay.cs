using System;
using System.Diagnostics;
using System.IO;

namespace TestSupport
{
    /// <summary>
    /// Windows Forms under Mono needs an X display: when none is set and Xvfb is installed, one is started
    /// on a free display for the test run and ended when the test process is gone. False when there is none.
    /// </summary>
    public static class XvfbDisplay
    {
        static readonly object gate = new object();
        static bool? available;

        public static bool Ensure()
        {
            lock (gate)
            {
                if (available.HasValue) return available.Value;
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    return (available = true).Value;
                if (!File.Exists("/usr/bin/Xvfb"))
                    return (available = false).Value;
                int pid = Process.GetCurrentProcess().Id;
                var xvfb = Process.Start(new ProcessStartInfo("sh",
                    "-c \"Xvfb -displayfd 1 -screen 0 1280x1024x24 -nolisten tcp & x=$!; " +
                    $"while kill -0 {pid} 2>/dev/null; do sleep 1; done; kill $x\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                string display = xvfb.StandardOutput.ReadLine();
                if (string.IsNullOrWhiteSpace(display))
                    return (available = false).Value;
                Environment.SetEnvironmentVariable("DISPLAY", ":" + display.Trim());
                return (available = true).Value;
            }
        }
    }
}
