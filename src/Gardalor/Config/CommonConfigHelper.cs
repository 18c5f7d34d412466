namespace Gardalor.Config
{
    /// <summary>
    /// Helpers around the common configuration.
    /// </summary>
    public static class CommonConfigHelper
    {
        /// <summary>
        /// The user of the session that is signed in here (CommonConfig hands it out in the private
        /// developer demo mode); null while nobody is signed in.
        /// </summary>
        public static User CurrentUser
        {
#pragma warning disable 618 // UserCredentialsController is marked obsolete, but it is where the session's user stands
            get { return UserCredentialsController.CurrentUser; }
#pragma warning restore 618
        }
    }
}
