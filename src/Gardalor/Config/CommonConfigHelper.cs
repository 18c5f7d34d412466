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
            get { return UserCredentialsController.CurrentUser; }
        }
    }
}
