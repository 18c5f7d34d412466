/*
 * Returns the plain password of an AuthInfo: Base64-decoded for
 * ActiveDirectoryWithEncodedPassword, decrypted through ActiveDirectoryUser for
 * ActiveDirectoryWithEncryptedPassword, and unchanged for any other user type.
 */
using Gardalor;
using Gardalor.ActiveDirectory;

public static class AuthInfoExtensions
{
    public static string GetActualPassword(this AuthInfo authInfo)
    {
        string password = authInfo.Password;

        if (authInfo.UserType == UserType.ActiveDirectoryWithEncodedPassword)
        {
            password = Base64Helper.DecodePassword(password);
        }
        else if (authInfo.UserType == UserType.ActiveDirectoryWithEncryptedPassword)
        {
            password = ActiveDirectoryUser.GetDecryptedPassword(password);
        }

        return password;
    }
}
