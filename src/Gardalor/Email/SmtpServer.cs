using System;

namespace Gardalor.Email
{
	/// <summary>
	/// An SMTP server that mail is sent through: its address and port, and either a login with a
	/// password or an OAuth2 account (User) with its tokens, which EmailSender renews through
	/// TokenUri before they expire.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class SmtpServer
	{
		public string ServerAdress { get; set; }

		public int Port { get; set; }

		public bool UseSsl { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		/// <summary>
		/// The mail account that OAuth2 signs in as.
		/// </summary>
		public string User { get; set; }

		public string ClientId { get; set; }

		public string ClientSecret { get; set; }

		public string TokenUri { get; set; }

		public string AccessToken { get; set; }

		public string RefreshToken { get; set; }

		public DateTime ExpireTimeUtc { get; set; }

		/// <summary>
		/// The sender address of mail sent through this server: the OAuth2 account when there is
		/// one, else the login.
		/// </summary>
		public string CreateAdressFrom()
		{
			return string.IsNullOrEmpty(User) ? UserName : User;
		}
	}
}
