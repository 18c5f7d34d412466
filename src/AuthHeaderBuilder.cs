/*
 * Builds an HTTP Basic authorization value by joining user and password with a colon and
 * Base64-encoding their UTF-8 bytes.
 */
using System;
using System.Net.Http.Headers;
using System.Text;

public static class AuthHeaderBuilder
{
    public static string BuildBasicAuthHeader(string userName, string password)
    {
        var user = userName + ":" + password;
        var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(user));
        return "Basic " + encodedCredentials;
    }
}
