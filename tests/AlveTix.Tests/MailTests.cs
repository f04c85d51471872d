/*
 * Sends mail through EmailHelper to a LoopbackSmtpServer and checks what arrives. The server uses
 * a self-signed certificate, so each test swaps the process-wide certificate validation callback
 * for one that trusts only that certificate, and restores the old callback in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace AlveTix.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Accepts the certificate only when its hash equals the server's, whatever chain errors
        /// the self-signed certificate raises.
        /// </summary>
        private static RemoteCertificateValidationCallback TrustOnly(LoopbackSmtpServer server)
        {
            return (s, cert, chain, errors) => cert != null && cert.GetCertHashString() == server.Certificate.GetCertHashString();
        }

        [Fact]
        public async Task AlarmMailIsSentOverTlsWithItsAttachment()
        {
            using (var server = new LoopbackSmtpServer("alarm@mail.example", "pw"))
            {
                // ServicePointManager's callback is process-wide, so the old one is saved here and
                // put back in finally.
                var old = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = TrustOnly(server);
                // A GUID in the name keeps parallel runs from sharing the attachment file.
                string attachment = Path.Combine(Path.GetTempPath(), "alvetix-report-" + Guid.NewGuid().ToString("N") + ".txt");
                File.WriteAllText(attachment, "P1 over limit");
                try
                {
                    var helper = new EmailHelper(new SmtpInfo { SmtpHost = "127.0.0.1", SmtpPort = server.Port, SmtpUsername = "alarm@mail.example", SmtpUserPassword = "pw" });

                    // The second recipient is not a valid address; the assertion on mail.To
                    // expects only the first one to reach RCPT TO.
                    var res = await helper.SendAsync(new[] { "duty@mail.example", "not an address" }, "<div>alarm</div>", "Alarm P1", attachment);

                    Assert.True(res.IsSuccess, res.ErrorMessage);
                    // Completes when the server has finished reading DATA.
                    var mail = await server.Received.Task;
                    Assert.Equal("alarm@mail.example", mail.From);
                    Assert.Equal(new[] { "duty@mail.example" }, mail.To);
                    // The attachment's file name appears in the MIME body the server stored.
                    Assert.Contains(Path.GetFileName(attachment), mail.Data);
                    Assert.Contains("Alarm P1", mail.Data);
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = old;
                    File.Delete(attachment);
                }
            }
        }

        [Fact]
        public void WrongPasswordIsReported()
        {
            using (var server = new LoopbackSmtpServer("alarm@mail.example", "pw"))
            {
                var old = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = TrustOnly(server);
                try
                {
                    var helper = new EmailHelper(new SmtpInfo { SmtpHost = "127.0.0.1", SmtpPort = server.Port, SmtpUsername = "alarm@mail.example", SmtpUserPassword = "wrong" });
                    // The server answers 535 because the password differs, and the test expects
                    // Send to report failure.
                    var res = helper.Send(new[] { "duty@mail.example" }, "b", "t");
                    Assert.False(res.IsSuccess);
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = old;
                }
            }
        }
    }
}
