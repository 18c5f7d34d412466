/*
 * ICommonConfigReader over a fixed CommonConfig given at construction. ConfigExists is true
 * exactly when that config is non-null, so the parameterless constructor yields a holder reporting
 * no config.
 */
using System;

namespace Gardalor.Config
{
    public class CommonConfigHolder : IService, ICommonConfigReader
    {
        private readonly CommonConfig _config;

        public bool ConfigExists
        {
            get { return _config != null; }
        }

        /// <summary>
        /// Builds a new holder and config on every read, and that holder's ConfigExists is true.
        /// </summary>
        public static ICommonConfigReader EmptyConfigHolder
        {
            get { return new CommonConfigHolder(new CommonConfig("")); }
        }

        public event Action ConfigOnServerChangedCritical;

        public event Action ConfigOnServerChanged;

        public CommonConfigHolder(CommonConfig config)
        {
            _config = config;
        }

        public CommonConfigHolder()
        {
            _config = null;
        }

        public CommonConfig GetCommonConfig()
        {
            return _config;
        }
    }
}
