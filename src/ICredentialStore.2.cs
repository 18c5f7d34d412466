/// <summary>
/// Internal credential store that gets credentials, validates a name and password, and checks
/// whether a user is known.
/// </summary>
internal interface ICredentialStore {
	ICredentialResult GetCredentials(string userName, string password);

	bool ValidateCredentials(string userName, string password);

	bool IsUserKnown(string userName);
}
