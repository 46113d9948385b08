/*
 * Builds feedback mail whose body puts the player's account id, game version, reply address and
 * device details ahead of the user's text. Constructing an Email immediately calls MoblieSend,
 * which hands a mailto URL to the platform's mail app. SendMail is a separate path that sends the
 * same body over SMTP with network credentials and an optional attachment. IsEmail checks an
 * address format with a regular expression.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Version;
using UnityEngine;

/// <summary>
/// 反馈邮箱
/// </summary>
public class Email
{
    public const string SERVER = "contact@feedback.example";

    public const string CLIENT_NAME = "from_user@feedback.example";

    public const string SMTP = "smtp.exmail.qq.com";

    public const string CLINNT_PASSWORD = "YOUR_SMTP_PASSWORD";

    /// <summary>
    /// Creating the object is enough to open the mail app; there is no separate send call.
    /// </summary>
    public Email(string tile, string context, string feedbackEmail, string fileName = "")
    {
        MoblieSend(tile, context, feedbackEmail, "");
    }

    // 正则表达式判断邮箱
    public static bool IsEmail(string str)
    {
        // The local part allows word characters, hyphens and dots. The domain is either dotted
        // labels or a bracketed three-octet prefix, ending in a segment of 2 to 4 letters or 1 to
        // 3 digits and an optional ']', so a five-letter final label fails.
        return Regex.IsMatch(str,
            @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
    }

    private SmtpClient smtpClient;
    private MailMessage mailMessage_mai;

    //smpt:发送邮箱服务器 
    //affix:附件 
    //from:发送人 
    //pwd:密码 
    //to:接收人 
    //title:标题 
    //body:发送内容  
    private bool SendMail(string smtp, string affix, string from, string pwd, string to, string title, string body,
        string feedbackEmail)
    {
        smtpClient = new SmtpClient();
        smtpClient.Host = smtp; //设置smtp Server 
        smtpClient.UseDefaultCredentials = false;
        NetworkCredential nc = new NetworkCredential(from, pwd); //用户名、密码
        smtpClient.Credentials = nc; //验证发件人身份(发件人的邮箱，邮箱里的生成授权码); 
        smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
        mailMessage_mai = new MailMessage(from, to);
        mailMessage_mai.Subject = title;
        mailMessage_mai.Body = GetAdditionalInformation(body, feedbackEmail);
        // The body uses the <br> separators from GetNewLine, so it is sent as HTML for the line
        // breaks to render.
        mailMessage_mai.IsBodyHtml = true;
        mailMessage_mai.BodyEncoding = Encoding.UTF8;

        if (!string.IsNullOrEmpty(affix))
        {
            Attachment attFile = new Attachment(affix, "application/octet-stream");
            mailMessage_mai.Attachments.Add(attFile);
        }

        try
        {
            // SendAsync returns once sending has started, so true means the message was handed
            // off, not delivered; only exceptions thrown during this call give false.
            smtpClient.SendAsync(mailMessage_mai, "000000000");
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    private string GetAdditionalInformation(string context, string feedbackEmail)
    {
        // Fields are joined with <br>, so the mailto body built from this also carries the literal
        // <br> tags after escaping.
        string mess = "";
        mess += "用户ID:" + Script.Manager.Game.GameManager.GetInstance().GetModule<AccountModule>()
                    .CurrentAccount.Id + GetNewLine();
        mess += "版本号:" + GameVersion.LocalVersion + GetNewLine();
        mess += "用户邮箱:" + feedbackEmail + GetNewLine();
        mess += "设备唯一标识符:" + SystemInfo.deviceUniqueIdentifier + GetNewLine();
        mess += "操作系统:" + SystemInfo.operatingSystem + GetNewLine();
        mess += "cup类型:" + SystemInfo.processorType + GetNewLine();
        mess += "显卡设备名称:" + SystemInfo.graphicsDeviceName + GetNewLine();
        mess += "内容:" + GetNewLine();
        mess += context;
        return mess;
    }

    private string GetNewLine() => "<br>";

    public void MoblieSend(string tile, string context, string feedbackEmail, string fileName = "")
    {
        var email = CLIENT_NAME;
        var subject = MyEscapeURL(tile);
        var body = MyEscapeURL(GetAdditionalInformation(context, feedbackEmail));

        // Subject and body are percent-escaped so that spaces, tags and non-ASCII text survive
        // inside the URL.
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

}
