/*
 * Turns a Basic authorization value into an AuthInfo. Names containing '@' get their password
 * passed through ActiveDirectoryUser.GetEncryptedPassword and the Active Directory user type, and
 * all others are Internal.
 */
using System;
using System.Text;
using Gardalor;
using Gardalor.ActiveDirectory;

public static class BasicAuthParser
{
    public static AuthInfo ParseBasicAuth(string base64)
    {
        var userName = "";
        var pswd = "";


        var decodeStr = Convert.FromBase64String(base64.Replace("Basic ", string.Empty));
        var basePswd = Encoding.UTF8.GetString(decodeStr);
        // The limit of 2 keeps colons inside the password. With no colon at all, both name and
        // password stay empty.
        string[] pointPswdSplitResult = basePswd.Split(new[] { ':' }, 2);
        if (pointPswdSplitResult.Length == 2)
        {
            userName = pointPswdSplitResult[0];
            pswd = pointPswdSplitResult[1];
        }

        if (userName.Contains("@"))
        {
            pswd = ActiveDirectoryUser.GetEncryptedPassword(pswd);
            return new AuthInfo { UserName = userName, Password = pswd, UserType = UserType.ActiveDirectoryWithEncryptedPassword };
        }

        return new AuthInfo { UserName = userName, Password = pswd, UserType = UserType.Internal };
    }
}
