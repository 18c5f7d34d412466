/*
 * Default configurator behaviour that suppresses no editor warnings and disables no config stages;
 * subclasses override the virtual members.
 */
using System.Collections.Generic;

namespace Configurator
{
    using Gardalor;

    public class DefaultConfiguratorBehaviour : IService, IConfiguratorBehaviour
    {
        #region IConfiguratorBehaviour implementation

        public virtual bool SuppressWarningsInChannelSettingsEditor
        {
            get { return false; }
        }

        public virtual List<ConfigStages> DisabledConfigStages
        {
            // Each read builds a fresh empty list.
            get { return new List<ConfigStages>(); }
        }

        #endregion
    }   
}
