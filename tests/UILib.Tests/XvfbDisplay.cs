using System;
using System.Diagnostics;

namespace UILib.Tests
{
    /// <summary>
    /// Windows Forms under Mono needs an X display: when none is set, an Xvfb is started on a
    /// free display for the test run and ended when the test process is gone.
    /// </summary>
    static class XvfbDisplay
    {
        static readonly object gate = new object();
        static Process xvfb;

        public static void Ensure()
        {
            lock (gate)
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    return;
                // With -displayfd Xvfb picks a free display itself and writes its number once
                // it accepts connections; the shell around it ends it when this process is gone.
                int pid = Process.GetCurrentProcess().Id;
                xvfb = Process.Start(new ProcessStartInfo("sh",
                    "-c \"Xvfb -displayfd 1 -screen 0 1280x1024x24 -nolisten tcp & x=$!; " +
                    $"while kill -0 {pid} 2>/dev/null; do sleep 1; done; kill $x\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                string display = xvfb.StandardOutput.ReadLine();
                Environment.SetEnvironmentVariable("DISPLAY", ":" + display.Trim());
            }
        }
    }
}
