/*
 * Acts as a minimal FTP server on the loopback address for tests of client code. Each control
 * connection gets a greeting, then one line at a time is split into a command and its argument and
 * answered with a fixed reply code. Only USER, PASS and QUIT are allowed before login. Transfers
 * go through a passive data listener that PASV opens on a free port; LIST, RETR and STOR each
 * accept one connection from it. File contents live in the shared Files dictionary, so a test can
 * seed it before a download or read it after an upload.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AlveTix.Tests
{
    /// <summary>
    /// Test stand-in for an FTP server on 127.0.0.1: one user, files kept in memory, passive mode,
    /// the commands FtpWebRequest sends for LIST, RETR and STOR.
    /// </summary>
    internal sealed class LoopbackFtpServer : LoopbackServer
    {

        /// <summary>
        /// Keyed by file name with leading slashes removed, so "/a.txt" and "a.txt" reach the same
        /// entry; STOR overwrites any existing entry under that name.
        /// </summary>
        public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();

        public LoopbackFtpServer(string user, string password) : base(user, password)
        {
        }

        protected override async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                // AutoFlush sends each reply as soon as it is written, and NewLine makes every
                // reply end in CRLF.
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                // Holds the current passive listener; it stays null until the first PASV.
                TcpListener data = null;
                string givenUser = null;
                bool loggedIn = false;
                await writer.WriteLineAsync("220 ready");
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // The command is the first space-separated token in upper case, so "retr
                        // /a.txt" gives "RETR".
                        string cmd = line.Split(' ')[0].ToUpperInvariant();
                        // Everything after the first space is the argument: "RETR /a.txt" gives
                        // arg "/a.txt" and name "a.txt". A bare "PASV" has no extra characters, so
                        // arg is "".
                        string arg = line.Length > cmd.Length ? line.Substring(cmd.Length + 1) : "";
                        string name = arg.TrimStart('/');
                        if (!loggedIn && cmd != "USER" && cmd != "PASS" && cmd != "QUIT")
                        {
                            await writer.WriteLineAsync("530 not logged in");
                            continue;
                        }
                        switch (cmd)
                        {
                            case "USER": givenUser = arg; await writer.WriteLineAsync("331 password"); break;
                            case "PASS":
                                // Recomputed on every PASS, so a later wrong PASS logs the session
                                // out again.
                                loggedIn = givenUser == user && arg == password;
                                await writer.WriteLineAsync(loggedIn ? "230 logged in" : "530 login incorrect");
                                break;
                            case "SYST": await writer.WriteLineAsync("215 UNIX Type: L8"); break;
                            case "PWD": await writer.WriteLineAsync("257 \"/\""); break;
                            case "CWD": await writer.WriteLineAsync("250 ok"); break;
                            case "TYPE": await writer.WriteLineAsync("200 ok"); break;
                            case "OPTS": await writer.WriteLineAsync("200 ok"); break;
                            case "PASV":
                                // Any listener from an earlier PASV is stopped before a new one
                                // replaces it.
                                data?.Stop();
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int p = ((IPEndPoint)data.LocalEndpoint).Port;
                                // The port is sent as high and low byte. For example, port 50000
                                // gives 195,80, because 195 * 256 + 80 = 50000.
                                await writer.WriteLineAsync($"227 Entering Passive Mode (127,0,0,1,{p / 256},{p % 256})");
                                break;
                            case "LIST":
                            case "NLST":
                                await writer.WriteLineAsync("150 listing");
                                using (var d = await data.AcceptTcpClientAsync())
                                {
                                    // Each entry is an ls-style line with a fixed date and the
                                    // byte length of the stored content as its size.
                                    var text = string.Concat(Files.Select(f => $"-rw-r--r-- 1 ftp ftp {f.Value.Length} Mar 14 10:30 {f.Key}\r\n"));
                                    var bytes = Encoding.ASCII.GetBytes(text);
                                    await d.GetStream().WriteAsync(bytes, 0, bytes.Length);
                                }
                                // 226 is sent only after the using block has closed the data
                                // connection, so the client has seen the end of the data first.
                                await writer.WriteLineAsync("226 done");
                                break;
                            case "RETR":
                                // A missing name is answered with 550 before any data connection
                                // is accepted.
                                if (!Files.TryGetValue(name, out var content))
                                {
                                    await writer.WriteLineAsync("550 no such file");
                                    break;
                                }
                                await writer.WriteLineAsync("150 sending");
                                using (var d = await data.AcceptTcpClientAsync())
                                {
                                    await d.GetStream().WriteAsync(content, 0, content.Length);
                                }
                                await writer.WriteLineAsync("226 done");
                                break;
                            case "STOR":
                                await writer.WriteLineAsync("150 receiving");
                                using (var d = await data.AcceptTcpClientAsync())
                                using (var ms = new MemoryStream())
                                {
                                    // Reads until the client closes the data connection, and only
                                    // then stores the bytes.
                                    await d.GetStream().CopyToAsync(ms);
                                    Files[name] = ms.ToArray();
                                }
                                await writer.WriteLineAsync("226 stored");
                                break;
                            // Returning ends Serve; the using disposes the client and the finally
                            // stops the data listener.
                            case "QUIT": await writer.WriteLineAsync("221 bye"); return;
                            default: await writer.WriteLineAsync("502 not implemented"); break;
                        }
                    }
                }
                catch (IOException)
                {
                }
                finally
                {
                    data?.Stop();
                }
            }
        }
    }
}
