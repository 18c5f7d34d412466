/*
 * Holds the fields of an access-token reply, with expiry kept as a string.
 */
namespace Gardalor.Action_
{
    public class AccessTokenResponse
    {
        public string access_token;
        public string expires_in;
        public string refresh_token;
    }
}
