/*
 * Service telling the configurator whether to suppress warnings in the channel settings editor and
 * which configuration stages are disabled.
 */
using System.Collections.Generic;

namespace Gardalor {
    using global::Configurator;

    public interface IConfiguratorBehaviour : IService {
        bool SuppressWarningsInChannelSettingsEditor { get; }
        List<ConfigStages> DisabledConfigStages { get; }
    }
}
