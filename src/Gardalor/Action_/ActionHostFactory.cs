/*
 * Process-wide factory for action hosts. Initialize must run first and stores a single instance
 * bound to a common config reader. After that, Create builds an ActionHost for a channel from the
 * current common config.
 */
using System;
using Gardalor.Config;

namespace Gardalor.Action_
{
    public class ActionHostFactory
    {
        private readonly ICommonConfigReader _commonConfigReader;

        internal static ActionHostFactory Instance;

        internal ActionHostFactory(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public IActionHost CreateActionHost(Guid channelId)
        {
            if (!_commonConfigReader.ConfigExists)
                throw new CommonConfigNotFoundException();

            return new ActionHost(channelId, _commonConfigReader.GetCommonConfig());
        }

        /// <summary>
        /// A null reader is rejected even after initialization. Later calls with another reader are
        /// ignored, so the first reader stays in use.
        /// </summary>
        public static void Initialize(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
            {
                throw new ArgumentNullException(nameof(commonConfigReader));
            }

            if (Instance != null)
                return;

            Instance = new ActionHostFactory(commonConfigReader);
        }

        public static IActionHost Create(Guid channelId)
        {
            if (Instance == null)
                throw new GardalorException("The action factory was not asked.");

            return Instance.CreateActionHost(channelId);
        }
    }
}
