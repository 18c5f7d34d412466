/*
 * Holds the SMTP address and credentials deserialized from the cloud email config JSON.
 */
using System;

namespace Gardalor.Email
{
	[Serializable]
	internal class CloudEmailConfig
	{
		public string SmtpServerAddress { get; set; }

		public string SmtpUserName { get; set; }

		public string SmtpUserPassword { get; set; }
	}
}
