/*
 * Exercises FtpHelper against LoopbackFtpServer, a local server with one user. It covers upload,
 * listing and download, and the failures from a wrong password and a missing file. Each call
 * returns a result with IsSuccess and ErrorMessage, and the list result carries Content even on
 * failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AlveTix.GalrerenComunication;
using Xunit;

namespace AlveTix.Tests
{
    public class FtpTests
    {
        [Fact]
        public void FileIsUploadedListedAndDownloaded()
        {
            using (var server = new LoopbackFtpServer("monitor", "secret"))
            {
                string dir = Path.Combine(Path.GetTempPath(), "alvetix-ftp-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                string local = Path.Combine(dir, "cyc_20261214.txt");
                File.WriteAllText(local, "P1,100.001,200.002,3.003\r\nP2,101,201,4\r\n");

                var up = FtpHelper.FTPUploadFile($"127.0.0.1:{server.Port}", "monitor", "secret", local);
                Assert.True(up.IsSuccess, up.ErrorMessage);
                // The server may store the file after the call returns, so the test polls for up
                // to five seconds (50 × 100 ms).
                for (int i = 0; i < 50 && !server.Files.ContainsKey("cyc_20261214.txt"); i++) Thread.Sleep(100);
                Assert.Equal(File.ReadAllBytes(local), server.Files["cyc_20261214.txt"]);

                var list = FtpHelper.FTPGetFileList($"ftp://127.0.0.1:{server.Port}/", "monitor", "secret");
                Assert.True(list.IsSuccess, list.ErrorMessage);
                var info = Assert.Single(list.Content);
                Assert.Equal("cyc_20261214.txt", info.FileName);
                Assert.Equal(new FileInfo(local).Length, info.Size);
                // The expected time takes its year from the clock and the rest from fixed values,
                // so the listed time must be read with the current year.
                Assert.Equal(new DateTime(DateTime.Now.Year, 3, 14, 10, 30, 0), info.Time);

                string back = Path.Combine(dir, "back.txt");
                var down = FtpHelper.FTPDownloadFile($"ftp://127.0.0.1:{server.Port}/cyc_20261214.txt", back, "monitor", "secret");
                Assert.True(down.IsSuccess, down.ErrorMessage);
                Assert.Equal(File.ReadAllText(local), File.ReadAllText(back));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WrongPasswordAndMissingFileFail()
        {
            using (var server = new LoopbackFtpServer("monitor", "secret"))
            {
                var list = FtpHelper.FTPGetFileList($"ftp://127.0.0.1:{server.Port}/", "monitor", "wrong");
                Assert.False(list.IsSuccess);
                Assert.Empty(list.Content);

                string target = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N"));
                var down = FtpHelper.FTPDownloadFile($"ftp://127.0.0.1:{server.Port}/none.txt", target, "monitor", "secret");
                Assert.False(down.IsSuccess);
                // File.Delete does not throw on a missing file, so this clears anything the failed
                // download may have left.
                File.Delete(target);
            }
        }
    }
}
