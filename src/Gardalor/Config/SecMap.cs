using System;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// Вид (раскладка мониторинга): a named grid of cells that channels are bound to through
    /// ChannelBindings. CommonConfig gives a map saved without an Id a new one on load.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SecMap
    {
        private Guid _id = Guid.NewGuid();
        private string _name;
        private GridTypes _gridType;

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public GridTypes GridType
        {
            get { return _gridType; }
            set { _gridType = value; }
        }
    }
}
