/*
 * Serializable map from system event id to the actions configured for it, read and changed through
 * SystemActionsSettingsController.
 */
using System;
using System.Collections.Generic;
using Gardalor.Action_;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class SystemActionsSettings
    {
        /// <summary>
        /// A new instance starts with an empty map; the setter swaps in a whole map.
        /// </summary>
        private Dictionary<Guid, List<SystemInternalAction>> _systemEventToActionsMap = new Dictionary<Guid, List<SystemInternalAction>>();

        public Dictionary<Guid, List<SystemInternalAction>> SystemEventToActionsMap
        {
            get { return this._systemEventToActionsMap; }
            set
            {
                this._systemEventToActionsMap = value;
            }
        }
    }
}
