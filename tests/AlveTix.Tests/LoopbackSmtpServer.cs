/*
 * Acts as a minimal ESMTP server on the loopback address. Before STARTTLS it advertises only
 * STARTTLS. After the TLS handshake, the reader and writer are rebuilt over the encrypted stream
 * and AUTH LOGIN and PLAIN are offered. Credentials are accepted only over TLS, and MAIL FROM is
 * refused until login succeeds. One Mail object collects sender, recipients and the dot-terminated
 * body. When DATA ends, the object is handed to Received and a fresh one is started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace AlveTix.Tests
{
    /// <summary>
    /// Test stand-in for a mail server on 127.0.0.1: ESMTP with STARTTLS (self-signed certificate from
    /// Data/), AUTH LOGIN/PLAIN for one account; keeps each accepted message.
    /// </summary>
    internal sealed class LoopbackSmtpServer : LoopbackServer
    {

        /// <summary>
        /// Loaded from the pfx in the Data folder next to the test binaries; MailTests trusts
        /// exactly this certificate by comparing hashes.
        /// </summary>
        public X509Certificate2 Certificate { get; } =
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "smtp-loopback.pfx"), "loopback");

        public class Mail
        {
            public string From;
            public List<string> To = new List<string>();
            public string Data;
        }

        /// <summary>
        /// Completes with the first message only: TrySetResult ignores any later message.
        /// </summary>
        public TaskCompletionSource<Mail> Received { get; } = new TaskCompletionSource<Mail>();

        public LoopbackSmtpServer(string user, string password) : base(user, password)
        {
        }

        protected override async Task Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                bool tls = false, authed = false;
                var mail = new Mail();
                await writer.WriteLineAsync("220 loopback ESMTP");
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        string upper = line.ToUpperInvariant();
                        if (upper.StartsWith("EHLO") || upper.StartsWith("HELO"))
                        {
                            await writer.WriteLineAsync("250-loopback");
                            // The second EHLO line depends on the TLS state, so a client must
                            // upgrade before it is offered AUTH.
                            await writer.WriteLineAsync(tls ? "250 AUTH LOGIN PLAIN" : "250 STARTTLS");
                        }
                        else if (upper == "STARTTLS")
                        {
                            await writer.WriteLineAsync("220 go ahead");
                            // The SslStream wraps the existing network stream and the handshake
                            // uses Certificate. The reader and writer are then replaced so that
                            // every later line goes through TLS.
                            var ssl = new SslStream(stream, false);
                            await ssl.AuthenticateAsServerAsync(Certificate);
                            stream = ssl;
                            reader = new StreamReader(stream, Encoding.ASCII);
                            writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                            tls = true;
                        }
                        else if (upper.StartsWith("AUTH PLAIN"))
                        {
                            // "AUTH PLAIN " is 11 characters. Text after it is the initial
                            // response; otherwise the server sends an empty 334 challenge and
                            // reads the next line.
                            string b64 = line.Length > 11 ? line.Substring(11) : null;
                            if (b64 == null)
                            {
                                await writer.WriteLineAsync("334 ");
                                b64 = await reader.ReadLineAsync();
                            }
                            // The decoded value has the form authzid NUL user NUL password, so a
                            // valid one splits into three parts with the user at index 1.
                            var parts = Encoding.UTF8.GetString(Convert.FromBase64String(b64)).Split('\0');
                            // Requiring tls means that credentials sent before STARTTLS fail even
                            // when they are correct.
                            authed = tls && parts.Length == 3 && parts[1] == user && parts[2] == password;
                            await writer.WriteLineAsync(authed ? "235 ok" : "535 bad credentials");
                        }
                        else if (upper.StartsWith("AUTH LOGIN"))
                        {
                            // Uses the same 11-character offset as "AUTH LOGIN ". An inline user
                            // name skips the first challenge.
                            string name = line.Length > 11 ? line.Substring(11) : null;
                            if (name == null)
                            {
                                await writer.WriteLineAsync("334 VXNlcm5hbWU6");
                                name = await reader.ReadLineAsync();
                            }
                            // Both challenges are fixed base64 lines. The client's replies are
                            // base64-decoded before they are compared with the account.
                            await writer.WriteLineAsync("334 UGFzc3dvcmQ6");
                            string pass = await reader.ReadLineAsync();
                            authed = tls && Encoding.UTF8.GetString(Convert.FromBase64String(name)) == user
                                && Encoding.UTF8.GetString(Convert.FromBase64String(pass)) == password;
                            await writer.WriteLineAsync(authed ? "235 ok" : "535 bad credentials");
                        }
                        else if (upper.StartsWith("MAIL FROM:"))
                        {
                            if (!authed) { await writer.WriteLineAsync("530 authentication required"); continue; }
                            // Skips the 10 characters of "MAIL FROM:", then strips spaces and
                            // angle brackets: "MAIL FROM: <a@b>" gives "a@b".
                            mail.From = line.Substring(10).Trim().Trim('<', '>');
                            await writer.WriteLineAsync("250 ok");
                        }
                        else if (upper.StartsWith("RCPT TO:"))
                        {
                            // Skips the 8 characters of "RCPT TO:" and strips the address the same
                            // way.
                            mail.To.Add(line.Substring(8).Trim().Trim('<', '>'));
                            await writer.WriteLineAsync("250 ok");
                        }
                        else if (upper == "DATA")
                        {
                            await writer.WriteLineAsync("354 end with .");
                            var data = new StringBuilder();
                            // The body ends at a line holding a single dot.
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            {
                                // Undoes dot-stuffing: a body line sent as "..x" is stored as
                                // ".x".
                                data.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                            }
                            mail.Data = data.ToString();
                            await writer.WriteLineAsync("250 queued");
                            Received.TrySetResult(mail);
                            // A new Mail is started because Received keeps a reference to the
                            // finished one.
                            mail = new Mail();
                        }
                        else if (upper == "QUIT")
                        {
                            await writer.WriteLineAsync("221 bye");
                            return;
                        }
                        else
                        {
                            // RSET and NOOP are acknowledged without any effect on the current
                            // Mail.
                            await writer.WriteLineAsync(upper == "RSET" || upper == "NOOP" ? "250 ok" : "502 not implemented");
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
