/*
 * Holds the SMTP server address and credentials that CloudMailService deserializes from the cloud
 * email config JSON.
 */
using System.Net.Mail;
using System.Xml.Serialization;
using MailKit;

internal class CloudEmailSettings
{
    public string SmtpServerAddress { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
}
