using System;
using System.Collections.Generic;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// An automatic switcher of views: the maps a monitor shows in turn. CommonConfig drops a
    /// map from every switcher when the map is removed.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SecMapsSwitcher
    {
        private Guid _id = Guid.NewGuid();
        private List<SecMap> _maps = new List<SecMap>();

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public List<SecMap> Maps
        {
            get { return _maps; }
            set { _maps = value; }
        }
    }
}
