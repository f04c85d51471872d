/*
 * Runs WatchDog in file mode against the COM-TCPC executable in the test folder. One test gives it
 * an active file last written a minute ago and expects the running target to be killed and a new
 * process to appear. The other points it at the file the target keeps writing and expects the same
 * single process to survive a tick. Every COM-TCPC process is killed before each test and again in
 * finally, so a failed run leaves none behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using Xunit;

namespace ConsoleTests
{
    /// <summary>
    /// COM-TCPC-WATCHDOG's job: WatchDog set up as its Program does, watching the COM-TCPC stand-in.
    /// The watchdog ticks every 10 s, so each test waits a few ticks, bounded.
    /// </summary>
    public class WatchDogTests
    {
        const string Target = "COM-TCPC";
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        static Process StartTarget()
        {
            return Process.Start(new ProcessStartInfo(Path.Combine(Dir, Target + ".exe")));
        }

        static void KillTargets()
        {
            foreach (Process p in AppTool.GetProcessesByName(Target))
            {
                // Kill throws InvalidOperationException when the process has already exited, and
                // that case is ignored.
                try { p.Kill(); } catch (InvalidOperationException) { }
            }
        }

        [Fact]
        public void KillsTargetWhoseActiveFileIsStale_AndStartsItAgain()
        {
            KillTargets();
            string staleFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_ActiveFile.txt");
            File.WriteAllBytes(staleFile, new byte[] { 0 });
            // Setting the write time a minute back makes the file stale from the first tick.
            File.SetLastWriteTime(staleFile, DateTime.Now.AddMinutes(-1));
            Process first = StartTarget();
            var watchDog = new WatchDog { UseFile = true, TargetProgram = Target, TargetProgramActiveFile = staleFile };
            try
            {
                Assert.True(watchDog.StartWatchDog());
                // first tick (10 s): the stale target is killed; next tick: the absent target is started
                Process restarted = null;
                // 40 s leaves room for about four 10 s ticks to do the kill and the restart before
                // the loop gives up.
                DateTime deadline = DateTime.Now.AddSeconds(40);
                while (restarted == null && DateTime.Now < deadline)
                {
                    Thread.Sleep(500);
                    // Any COM-TCPC process whose id differs from the first one counts as the
                    // restart.
                    restarted = AppTool.GetProcessesByName(Target).FirstOrDefault(p => p.Id != first.Id);
                }
                Assert.True(first.HasExited);
                Assert.NotNull(restarted);
            }
            finally
            {
                watchDog.StopWatchDog();
                KillTargets();
                File.Delete(staleFile);
            }
        }

        [Fact]
        public void LeavesTargetThatWritesItsActiveFileRunning()
        {
            KillTargets();
            Process first = StartTarget();
            var watchDog = new WatchDog { UseFile = true, TargetProgram = Target, TargetProgramActiveFile = Path.Combine(Dir, Target + "_self_ActiveFile.txt") };
            try
            {
                Assert.True(watchDog.StartWatchDog());
                // 12 s covers one 10 s tick plus a margin before the checks.
                Thread.Sleep(12 * 1000);// one tick
                Assert.False(first.HasExited);
                Assert.Equal(new[] { first.Id }, AppTool.GetProcessesByName(Target).Select(p => p.Id));
            }
            finally
            {
                watchDog.StopWatchDog();
                KillTargets();
            }
        }
    }
}
