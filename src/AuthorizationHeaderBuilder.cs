using System;
using System.Text;

public static class AuthorizationHeaderBuilder
{
    /// <summary>
    /// Builds "user:password", UTF-8 encodes it and Base64 encodes the result. "a" and "b" become
    /// "Basic YTpi". A colon inside the user name makes the split ambiguous for the receiver.
    /// </summary>
    public static string BuildBasicAuthHeader(string userName, string password)
    {
        string credentials = string.Format("{0}:{1}", userName, password);
        string encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
        return string.Format("Basic {0}", encodedCredentials); 
    }
}
