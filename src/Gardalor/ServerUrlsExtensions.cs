using Gardalor.ClientServer;

namespace Gardalor
{
    public static class ServerUrlsExtensions
    {
        /// <summary>
        /// True when there are no urls at all: no ServerUrls object, or neither a local nor an
        /// external url in it.
        /// </summary>
        public static bool IsUrlsNullOrEmpty(this ServerUrls serverUrls)
        {
            return serverUrls == null
                || (string.IsNullOrEmpty(serverUrls.LocalUrl) && string.IsNullOrEmpty(serverUrls.ExternalUrl));
        }
    }
}
