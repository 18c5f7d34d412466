using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Email
{
	/// <summary>
	/// Reads and stores the SMTP servers that the configuration keeps for mailing scheduled reports
	/// (MailSendScheduledReportAction). The caller gets its own list and hands it back to save it.
	/// </summary>
	public class SmtpServersProvider
	{
		private readonly CommonConfig _config;

		public SmtpServersProvider(CommonConfig config)
		{
			_config = config;
		}

		public List<SmtpServer> GetSmtpServers()
		{
			return _config?.SmtpServers == null ? new List<SmtpServer>() : new List<SmtpServer>(_config.SmtpServers);
		}

		public void SaveSmtpServers(List<SmtpServer> smtpServers)
		{
			if (_config != null)
			{
				_config.SmtpServers = new List<SmtpServer>(smtpServers);
			}
		}
	}
}
