/*
 * Serializable record of a network adapter's name, load and alarm flag, all set in the constructor
 * and changeable through properties.
 */
using System;

namespace McMonitorCommon
{
    [Serializable]
    [GardalorSerializable]
    public class NtwAdapterInfo
    {
        private string name;
        private double load;
        private bool isAlarm;

        /// <summary>
        /// Values are stored as given, with no range check on the load.
        /// </summary>
        public NtwAdapterInfo(string name, double _load, bool _isAlarm)
        {
            this.name = name;
            this.load = _load;
            this.isAlarm = _isAlarm;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public double Load
        {
            get { return load; }
            set { load = value; }
        }

        public bool IsAlarm
        {
            get { return isAlarm; }
            set { isAlarm = value; }
        }
    }
}
