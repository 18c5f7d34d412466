/*
 * Hands out the same DefaultMailService sender for every request. It replaces any requested SMTP
 * server with one built from the cloud email config, which is read once when the service is
 * constructed. A missing or unreadable config yields empty settings, so the server then has a null
 * address and null credentials.
 */
using System;
using System.Net.Mail;
using Gardalor;
using MailKit;
using Newtonsoft.Json;

public class CloudMailService : IService, IEmailService
{
    private readonly DefaultMailService _log;
    private readonly CloudEmailSettings _readCloudEmailConfig;

    public CloudMailService()
    {
        _log = new DefaultMailService();
        _readCloudEmailConfig = ReadCloudEmailConfig();
    }

    public IMailSender CreateMailSender(string mailFrom)
    {
        return _log;
    }

    /// <summary>
    /// The incoming server is ignored; the result always uses port 587 with SSL and the values
    /// loaded at construction.
    /// </summary>
    public Gardalor.Email.SmtpServer SelectSmtpServer(Gardalor.Email.SmtpServer smtpServer)
    {
        return new Gardalor.Email.SmtpServer
        {
            ServerAdress = _readCloudEmailConfig.SmtpServerAddress,
            Port = 587,
            UseSsl = true,
            UserName = _readCloudEmailConfig.UserName,
            Password = _readCloudEmailConfig.Password
        };
    }

    private CloudEmailSettings ReadCloudEmailConfig()
    {
        try
        {
            if (!System.IO.File.Exists(ConfigPaths.CloudEmailConfigPath))
            {
                ErrorLogger.LogError("CloudEmailConfig does not exist");
                return new CloudEmailSettings();
            }

            // Unreadable files and malformed JSON throw here and are turned into empty settings by
            // the catch below.
            return ForceRead();
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "Error on read CloudEmailConfig");
            return new CloudEmailSettings();
        }
    }

    private CloudEmailSettings ForceRead()
    {
        return JsonConvert.DeserializeObject<CloudEmailSettings>(System.IO.File.ReadAllText(ConfigPaths.CloudEmailConfigPath));
    }
}
