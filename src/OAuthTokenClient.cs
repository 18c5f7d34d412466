/*
 * Performs an OAuth refresh-token grant: it posts the client credentials and refresh token as a
 * form to the provider's token URI, reads the JSON reply and turns it into an AccessToken.
 * GetWebRequest writes the body before GetRequestBody sends the request and reads the response, so
 * the two must run in that order on the same request. Cancellation is checked only between these
 * steps, not during the network calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Email;

internal class OAuthTokenClient
{
    public async Task<AccessToken> RefreshAccessTokenAsync(AsyncRequest provider, CancellationToken token)
    {
        try
        {
            HttpWebRequest request = await this.GetWebRequest(provider);
            token.ThrowIfCancellationRequested();
            string request_body = await this.GetRequestBody(request);
            token.ThrowIfCancellationRequested();
            AccessTokenResponse access_token_response = ArgumentDeserializer.DeserializeJson<AccessTokenResponse>(request_body);
            string accessToken = access_token_response.access_token;
            string str = access_token_response.expires_in;
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new TokenProviderException(string.Format("New token was not received from {0} when refresh token", provider.TokenUri));
            }

            // expires_in is read as seconds, so "3600" gives an expiry one hour after the current
            // UTC time; a null value converts to 0, while a non-numeric one throws a
            // FormatException that the catch below does not wrap.
            int num = Convert.ToInt32(str);
            DateTime dt = DateTime.UtcNow + new TimeSpan(0, 0, num);
            // The returned token reuses provider.RefreshToken rather than any refresh token from
            // the reply.
            return new AccessToken(accessToken, provider.RefreshToken, dt);
        }
        catch (WebException ex)
        {
            throw new TokenProviderException("Error during refresh access token", ex);
        }
    }

    private async Task<HttpWebRequest> GetWebRequest(AsyncRequest provider)
    {
        string str = provider.TokenUri;
        HttpWebRequest httpWebRequest = WebRequest.Create(str) as HttpWebRequest;
        if (httpWebRequest == null)
        {
            throw new TokenProviderException(string.Format("Incorrect url {0} for refresh token", str));
        }
        httpWebRequest.Method = "POST";
        httpWebRequest.ContentType = "application/x-www-form-urlencoded";
        string s_request = string.Format("client_id={0}&client_secret={1}", WebUtility.UrlEncode(provider.ClientId), WebUtility.UrlEncode(provider.ClientSecret)) +
            string.Format("&refresh_token={0}&grant_type=refresh_token", WebUtility.UrlEncode(provider.RefreshToken));
        Stream stream = await httpWebRequest.GetRequestStreamAsync();
        byte[] bytes = Encoding.UTF8.GetBytes(s_request);
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();

        return httpWebRequest;
    }

    private async Task<string> GetRequestBody(HttpWebRequest request)
    {
        WebResponse webResponse = await request.GetResponseAsync();
        if (webResponse == null)
        {
            throw new TokenProviderException(string.Format("No response from {0} ", request.RequestUri) + "when refresh token");
        }
        Stream responseStream = webResponse.GetResponseStream();
        if (responseStream == null)
        {
            throw new TokenProviderException(string.Format("No response stream from {0} ", request.RequestUri) + "when refresh token");
        }
        Encoding encoding = Encoding.GetEncoding("utf-8");
        using (StreamReader streamReader = new StreamReader(responseStream, encoding))
        {
            return await streamReader.ReadToEndAsync();
        }
    }
}
