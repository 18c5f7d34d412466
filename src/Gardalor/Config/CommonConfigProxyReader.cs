/*
 * ICommonConfigReader that calls the supplied function on every ConfigExists and GetCommonConfig
 * access. A check followed by a get, as in ChannelsConfigReader.TryGetConfig, therefore invokes it
 * twice and uses each result as returned. A null function is rejected at construction.
 */
using System;
using Gardalor.Config;

namespace Gardalor.Config
{
    public class CommonConfigProxyReader : IService, ICommonConfigReader
    {
        private readonly Func<CommonConfig> _getConfigFunction;

        public bool ConfigExists
        {
            get { return _getConfigFunction() != null; }
        }

        public event Action ConfigOnServerChangedCritical;
        public event Action ConfigOnServerChanged;

        public CommonConfigProxyReader(Func<CommonConfig> getConfigFunction)
        {
            if (getConfigFunction == null)
            {
                throw new ArgumentNullException("getConfigFunction");
            }
            _getConfigFunction = getConfigFunction;
        }

        public CommonConfig GetCommonConfig()
        {
            return _getConfigFunction();
        }
    }
}
