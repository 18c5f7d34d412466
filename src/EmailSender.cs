/*
 * Sends a MIME message over SMTP with MailKit, authenticating either with a user name and password
 * or with an OAuth access token, in both blocking and async forms. Each send builds a new
 * multipart/mixed message from the held MailInfo and attachments, then connects, authenticates,
 * sends and disconnects with QUIT. The OAuth paths first check the token expiry on the SmtpServer
 * and, if needed, POST a refresh-token grant to its TokenUri. They then write the new access
 * token, expiry and any rotated refresh token back onto that same SmtpServer object, so later
 * sends reuse them. A failed refresh throws before any connection is opened.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Gardalor.Email;
using MailKit.Net.Smtp;
using MimeKit;

internal class EmailSender
{
    readonly MailInfo mailInfo;
    /// <summary>
    /// The caller's list is kept by reference, so changes made to it after construction show up in
    /// the next message built.
    /// </summary>
    readonly List<MimeEntity> attachments;
    /// <summary>
    /// Mutable shared state: token refresh overwrites AccessToken, ExpireTimeUtc and RefreshToken
    /// on this object.
    /// </summary>
    readonly SmtpServer smtpServer;

    public EmailSender(List<MimeEntity> attachments, SmtpServer smtpServer, MailInfo mailInfo)
    {
        this.attachments = attachments;
        this.smtpServer = smtpServer;
        this.mailInfo = mailInfo;
    }

    public void SendWithPassword()
    {
        MimeMessage message = CreateMimeMessage();

        using (var client = new SmtpClient())
        {
            // Auto lets MailKit choose between implicit SSL and STARTTLS from the port; None sends
            // in plain text.
            var options = smtpServer.UseSsl ? MailKit.Security.SecureSocketOptions.Auto : MailKit.Security.SecureSocketOptions.None;
            client.Connect(smtpServer.ServerAdress, smtpServer.Port, options);


            // Removing XOAUTH2 stops MailKit from picking the OAuth mechanism for a password
            // login.
            client.AuthenticationMechanisms.Remove("XOAUTH2");

            // Authentication is skipped when the password is empty, for servers that accept
            // unauthenticated relay.
            if (!string.IsNullOrEmpty(smtpServer.Password))
            {
                client.Authenticate(smtpServer.UserName, smtpServer.Password);
            }

            client.Send(message);

            client.Disconnect(true);
        }
    }

    public void SendWithOAuth()
    {
        bool result = true;
        // The refresh is attempted only when the token is at or near expiry; otherwise the cached
        // AccessToken is used as is.
        if (NeedRefresh(smtpServer))
        {
            result = RefreshAccessToken(smtpServer);
        }
        // A false result covers an HTTP error that was logged, an empty response or a reply with
        // no access token.
        if (!result)
            throw new Exception("oauth token refresh error");

        MimeMessage message = CreateMimeMessage();

        using (var client = new SmtpClient())
        {
            client.Connect(smtpServer.ServerAdress, smtpServer.Port, MailKit.Security.SecureSocketOptions.StartTls);
            // With a string token, MailKit authenticates as SASL PLAIN unless XOAUTH2 is chosen;
            // here User is paired with the token.
            client.Authenticate(smtpServer.User, smtpServer.AccessToken);

            client.Send(message);

            client.Disconnect(true);
        }
    }

    public async Task SendWithPasswordAsync(CancellationToken cancellationToken)
    {
        MimeMessage message = CreateMimeMessage();

        // Cancellation is checked before connecting and then passed to each MailKit call.
        cancellationToken.ThrowIfCancellationRequested();
        using (var client = new SmtpClient())
        {
            var options = smtpServer.UseSsl ? MailKit.Security.SecureSocketOptions.Auto : MailKit.Security.SecureSocketOptions.None;

            await client.ConnectAsync(smtpServer.ServerAdress, smtpServer.Port, options, cancellationToken);

            client.AuthenticationMechanisms.Remove("XOAUTH2");


            // Unlike the blocking version, this one decides on authentication by the user name,
            // not the password.
            if (!string.IsNullOrEmpty(smtpServer.UserName))
            {
                await client.AuthenticateAsync(smtpServer.UserName, smtpServer.Password, cancellationToken);
            }
            

            await client.SendAsync(message, cancellationToken);

            await client.DisconnectAsync(true, cancellationToken);
        }
    }

    public async Task SendWithOAuthAsync(CancellationToken cancellationToken)
    {
        bool result = true;
        if (NeedRefresh(smtpServer))
        {
            result = await RefreshAccessTokenAsync(smtpServer, cancellationToken);
        }
        // The refresh itself takes no token into its HTTP calls, so cancellation is observed here
        // after it completes.
        cancellationToken.ThrowIfCancellationRequested();
        if (!result)
            throw new Exception("oauth token refresh error");

        MimeMessage message = CreateMimeMessage();

        using (var client = new SmtpClient())
        {
            await client.ConnectAsync(smtpServer.ServerAdress, smtpServer.Port, MailKit.Security.SecureSocketOptions.StartTls, cancellationToken);
            await client.AuthenticateAsync(smtpServer.User, smtpServer.AccessToken, cancellationToken);

            await client.SendAsync(message, cancellationToken);

            await client.DisconnectAsync(true, cancellationToken);
        }
    }

    MimeMessage CreateMimeMessage()
    {
        MimeMessage message = new MimeMessage();
        // The body is a multipart/mixed container even when there are no attachments, and parts
        // keep list order.
        var list = new Multipart("mixed");
        message.From.Add(mailInfo.GetMailboxAddressesFrom());

        message.To.AddRange(mailInfo.GetMailboxAddressesTo());
        message.Subject = mailInfo.Subject;
         
        foreach (var attachement in attachments)
        {
            list.Add(attachement);
        }

        message.Body = list;
        return message;            
    }

    static bool NeedRefresh(SmtpServer smtpServer)
    {
        // A 10-second margin avoids sending a token that expires mid-session: with expiry 12:00:00
        // and now 11:59:55, 11:59:55 + 10 s = 12:00:05 ≥ expiry, so a refresh is done.
        if (DateTime.UtcNow + new TimeSpan(0, 0, 10) >= smtpServer.ExpireTimeUtc)
        {
            return true;
        }
        return false;
    }

    static bool RefreshAccessToken(SmtpServer smtpServer)
    {
        try
        {
            Encoding enc = Encoding.GetEncoding("utf-8");
            string tokenUri = smtpServer.TokenUri;
            var request = WebRequest.Create(tokenUri) as HttpWebRequest;
            if (request == null)
                return false;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            var requestString = CreateTokenParam(smtpServer);

            // The Begin and End calls run back to back, so this blocks like a plain synchronous
            // request.
            var requestStream = request.BeginGetRequestStream(null, null);
            using (var writer = request.EndGetRequestStream(requestStream))
            {
                var buffer = Encoding.UTF8.GetBytes(requestString);
                writer.Write(buffer, 0, buffer.Length);
            }


            var responseAsyncResult = request.BeginGetResponse(null, null);
            // A 4xx or 5xx status surfaces as a WebException from EndGetResponse, caught below.
            var response = request.EndGetResponse(responseAsyncResult) as HttpWebResponse;
            if (response == null)
            {
                return false;
            }

            using (Stream st = response.GetResponseStream())
            {
                if (st == null)
                {
                    return false;
                }

                using (var reader = new StreamReader(st, enc))
                {
                    string strjson = reader.ReadToEnd();
                    return ParseTokenString(smtpServer, strjson);
                }
            }

        }
        catch(WebException e)
        {
            LogHost.LogErrorMessage(e.Message);                
            return false;
        }
    }

    static async Task<bool> RefreshAccessTokenAsync(SmtpServer smtpServer, CancellationToken cancellationToken)
    {
        try
        {
            Encoding enc = Encoding.GetEncoding("utf-8");
            string tokenUri = smtpServer.TokenUri;
            var request = WebRequest.Create(tokenUri) as HttpWebRequest;
            if (request == null)
                return false;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            var requestString = CreateTokenParam(smtpServer);

            cancellationToken.ThrowIfCancellationRequested();
            // The request stream and response calls take no token, so cancellation is honoured
            // only at the explicit checks between steps.
            using (Stream writer = await request.GetRequestStreamAsync())
            {
                var buffer = Encoding.UTF8.GetBytes(requestString);
                writer.Write(buffer, 0, buffer.Length);
            }

            cancellationToken.ThrowIfCancellationRequested();
            var response = await request.GetResponseAsync();
            if (response == null)
            {
                return false;
            }

            using (Stream st = response.GetResponseStream())
            {
                if (st == null)
                {
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                using (var reader = new StreamReader(st, enc))
                {
                    string strjson = await reader.ReadToEndAsync();
                    cancellationToken.ThrowIfCancellationRequested();
                    return ParseTokenString(smtpServer, strjson);
                }
            }
        }
        catch (WebException e)
        {
            LogHost.LogErrorMessage(e.Message);
            return false;
        }
    }

    static string CreateTokenParam(SmtpServer smtpServer)
    {
        string clientID = smtpServer.ClientId;
        string clientSecret = smtpServer.ClientSecret;
        string refreshToken = smtpServer.RefreshToken;

        // Each value is URL-encoded so characters such as & or = in the secret cannot break the
        // form body.
        string stmp = "client_id=" + WebUtility.UrlEncode(clientID) + "&client_secret=" + WebUtility.UrlEncode(clientSecret);
        stmp += "&refresh_token=" + WebUtility.UrlEncode(refreshToken);
        stmp += "&grant_type=refresh_token";
        return stmp;
    }

    static bool ParseTokenString(SmtpServer smtpServer, string str)
    {
        JsonHelper converter = new JsonHelper();
        AccessTokenResponse response = converter.DeserializeObj<AccessTokenResponse>(str);
        string accessToken = response.access_token;
        string refreshToken = response.refresh_token;
        // expires_in is in seconds; Convert.ToInt32 throws if it cannot be parsed, and a null
        // value gives 0, which makes the token look expired at once.
        int expiresIn = Convert.ToInt32(response.expires_in);

        // Returning before any assignment leaves the previous token and expiry untouched on
        // failure.
        if (string.IsNullOrEmpty(accessToken))
        {
            return false;
        }

        smtpServer.AccessToken = accessToken;
        // For expires_in 3600, the expiry becomes the current UTC time plus one hour.
        smtpServer.ExpireTimeUtc = DateTime.UtcNow + new TimeSpan(0, 0, expiresIn);

        // Servers may omit a new refresh token; the old one is then kept for the next refresh.
        if (!string.IsNullOrEmpty(refreshToken))
        {
            smtpServer.RefreshToken = refreshToken;
        }

        return true;
    }
}
