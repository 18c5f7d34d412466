/*
 * Supplies one SMTP sender and a fixed SMTP server built from a JSON config file that is read once
 * in the constructor. SelectSmtpServer ignores both arguments and always returns the configured
 * address and credentials on port 587 with SSL; ProvideMailSender returns the same sender for any
 * address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Gardalor.Email;
using Newtonsoft.Json;

public class CloudEmailSettingProvider : IService, ISmtpServerSelector
{
	private readonly SmtpEmailSender mcMailSender;

	private readonly CloudEmailConfig emailConfig;

	public CloudEmailSettingProvider()
	{
		mcMailSender = new SmtpEmailSender();
		emailConfig = GetCloudEmailConfig();
	}

	public IEmailSender ProvideMailSender(string email)
	{
		return mcMailSender;
	}

	public SmtpServer SelectSmtpServer(List<SmtpServer> serversFromSettings, int port)
	{
		return new SmtpServer
		{
			ServerAdress = emailConfig.SmtpServerAddress, Port = 587, UseSsl = true,
			UserName = emailConfig.SmtpUserName, Password = emailConfig.SmtpUserPassword
		};
	}

	/// <summary>
	/// A missing or unreadable file is logged and yields an empty config, leaving all three SMTP
	/// properties null.
	/// </summary>
	private CloudEmailConfig GetCloudEmailConfig()
	{
		try
		{
			if (!File.Exists(MacroscopPaths.CloudEmailConfigFilePath))
			{
				LogHost.LogError("CloudEmailConfig does not exist");
				return new CloudEmailConfig();
			}

			return LoadCloudEmailConfig();
		}
		catch (Exception exception)
		{
			LogHost.LogException(exception, "Error on read CloudEmailConfig");
			return new CloudEmailConfig();
		}
	}

	private CloudEmailConfig LoadCloudEmailConfig()
	{
		return JsonConvert.DeserializeObject<CloudEmailConfig>(File.ReadAllText(
			MacroscopPaths.CloudEmailConfigFilePath));
	}
}
