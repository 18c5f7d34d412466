/*
 * Serializable archive service settings: an enable flag, a URL and basic credentials, each a plain
 * get/set property over a field.
 */
namespace Gardalor.Config.Services
{
	[System.Serializable]
	[System.GardalorSerializable]
	public class ArchiveServiceSettings
	{
		/// <summary>
		/// Defaults Credential to login "root" with an empty password, so it is non-null until a
		/// caller replaces it.
		/// </summary>
		public ArchiveServiceSettings()
		{
			Credential = new BasicAuthorizationCredentials()
			{
				Login = "root",
				Password = string.Empty
			};
		}

		private bool _isArchiveServiceEnabled;
		private string _archiveServiceUrl;
		private BasicAuthorizationCredentials _credential;

		public bool IsArchiveServiceEnabled
		{
			get { return _isArchiveServiceEnabled; }
			set { _isArchiveServiceEnabled = value; }
		}

		public BasicAuthorizationCredentials Credential
		{
			get { return _credential; }
			set { _credential = value; }
		}

		public string ArchiveServiceUrl
		{
			get { return _archiveServiceUrl; }
			set { _archiveServiceUrl = value; }
		}

	}
}
