/*
 * Sends HTML mails over SMTP with optional file attachments. SmtpInfo carries account and server
 * settings, and EmailHelper copies them when it is constructed. Each Send builds a fresh message
 * and SMTP client, and MailMessageExtend attaches those listed files that exist. Send reports
 * failures from the client as a CommonExecuteResult instead of throwing, and SendAsync only moves
 * that call onto a pool thread.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using QuariLor;

namespace AlveTix;

public class SmtpInfo
{
    public string SmtpDisplayName { get; set; } = "示例仪器有限公司";

    public string SmtpUsername { get; set; } = "sender@mail.example";

    public string SmtpUserPassword { get; set; } = "<SMTP_PASSWORD>";
    public string SmtpHost { get; set; } = "smtp.qq.com";

    public int SmtpPort { get; set; } = 587;

    /// <summary>
    /// The constructor runs after the property initializers, so these values, not the initializer
    /// values, are what a new SmtpInfo holds.
    /// </summary>
    public SmtpInfo()
    {
        SmtpDisplayName = "TMOS报警邮件";
        SmtpUsername = "tmos_warning@mail.example";
        SmtpUserPassword = "<SMTP_PASSWORD>";
        this.SmtpHost = "smtp.exmail.qq.com";
        this.SmtpPort = 587;
    }
}

public class EmailHelper
{
    private string smtpUsername;
    private string smtpDisplayName;
    private string host;
    private string smtpUserPassword;
    private int smtpPort;

    /// <summary>
    /// 构造对像
    /// </summary>
    /// <param name="smtpInfo">邮箱配置</param>
    public EmailHelper(SmtpInfo smtpInfo)
    {
        // Settings are copied, so changing the SmtpInfo afterwards does not affect this helper.
        this.smtpUsername = smtpInfo.SmtpUsername;
        this.smtpDisplayName = smtpInfo.SmtpDisplayName;
        this.smtpUserPassword = smtpInfo.SmtpUserPassword;
        this.host = smtpInfo.SmtpHost;
        this.smtpPort = smtpInfo.SmtpPort;
    }


    private MailMessage GetMessage(string[] to, string body, string title)
    {
        MailMessage message = new MailMessage
        {
            From = new MailAddress(smtpUsername, smtpDisplayName),
            IsBodyHtml = true,
            BodyEncoding = Encoding.UTF8,
            Priority = MailPriority.Normal
        };

        // Each recipient is added on its own, and a malformed address is dropped silently, so one
        // bad entry does not block the rest.
        foreach (string t in to)
        {
            try
            {
                message.To.Add(t);
            }
            catch { }
        }
        message.Subject = title;
        message.Body = body;
        return message;
    }

    public async Task<CommonExecuteResult> SendAsync(string[] to, string body, string title, params string[] appendFiles)
    {
        return await Task.Run(() =>
        {
            return this.Send(to, body, title, appendFiles);
        });
    }
    public  CommonExecuteResult Send(string[] to, string body, string title, params string[] appendFiles)
    {
        MailMessage message = GetMessage(to, body, title);
        message.AppendFiles(appendFiles);
        try
        {
            // SSL and explicit credentials are always used, and a null host falls back to a fixed
            // default server.
            using (SmtpClient client = new SmtpClient { EnableSsl = true, UseDefaultCredentials = false, Credentials = new NetworkCredential(smtpUsername, smtpUserPassword), DeliveryMethod = SmtpDeliveryMethod.Network, Host = host ?? "smtp.exmail.qq.com", Port = smtpPort })
            {
                client.Send(message);
                // Releases the attachment file streams once the message has been sent.
                message.Attachments.Dispose();
                return CommonExecuteResult.Success;
            }
        }
        catch (Exception ex)
        {
            // Only exceptions raised inside the try, from creating the client or sending, become a
            // failed result. Errors while building the message propagate to the caller.
            return new CommonExecuteResult(ex);
        }
    }

    public static void Test()
    {
        EmailHelper helper = new EmailHelper(new SmtpInfo());
        helper.Send(new string[] { "recipient@mail.example" }, "<div>邮件发送测试</div>", "测试邮件", new string[0]);
    }
}

public static class MailMessageExtend
{
    /// <summary>
    /// Paths that do not exist are skipped. Each existing file is attached as generic binary
    /// content, with its creation, write and access times copied into the attachment headers.
    /// </summary>
    public static void AppendFiles(this MailMessage mailMessage, params string[] appendFiles)
    {
        foreach (var t in appendFiles)
        {
            if (!System.IO.File.Exists(t))
            {
                continue;
            }
            Attachment att = new Attachment(t, "application/octet-stream");
            att.ContentDisposition.CreationDate = System.IO.File.GetCreationTime(t);
            att.ContentDisposition.ModificationDate = System.IO.File.GetLastWriteTime(t);
            att.ContentDisposition.ReadDate = System.IO.File.GetLastAccessTime(t);
            mailMessage.Attachments.Add(att);
        }
    }
}
