namespace Gardalor
{
    /// <summary>
    /// The part of AuthInfo that reads the client session (kept apart so that the credentials
    /// themselves do not wait on the session classes).
    /// </summary>
    public partial class AuthInfo
    {
        /// <summary>
        /// The credentials of the user signed in to this session, or null when nobody is.
        /// </summary>
        public static AuthInfo GetCurrent()
        {
            return SessionManager.CurrentUser?.GetAuthInfo();
        }
    }
}
