/*
 * Pairs a channel definition with its bindings, which may be absent.
 */
namespace Gardalor.Config
{
    public class ChannelFullConfig
    {
        private readonly ChannelBindings _channelBindings;

        public SecChannel ChDef { get; }

        /// <summary>
        /// The null check is deferred to this getter, which throws CommonConfigException naming the
        /// channel id. ChDef stays readable either way.
        /// </summary>
        public ChannelBindings Bindings
        {
            get
            {
                if (_channelBindings == null)
                {
                    throw new CommonConfigException($"Not specified bindings for channel {ChDef.Id}.");
                }
                return _channelBindings;
            }
        }

        public ChannelFullConfig(SecChannel chDef, ChannelBindings channelBindings)
        {
            ChDef = chDef;
            _channelBindings = channelBindings;
        }
    }
}
