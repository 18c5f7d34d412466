/*
 * Declares serializable configuration pieces: monitoring push settings, a cloud archive time span,
 * a zone definition built around a byte mask, and an obsolete alarm cell holder. Many fields are
 * OptionalField and may be absent from serialized data, so the OnDeserialized hooks replace a null
 * proxy settings object or a null dictionary with an empty one, which lets readers use them
 * without checks. MDZoneDef keeps its cached map width and height in step with the array through
 * the Map setter. Its setters also clamp the minimum object sizes to 0.01..1.0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.Core;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class MonitoringInfo
    {
        /// <summary>
        /// Default user name is root; there is no setter, so code outside the class can only read
        /// it.
        /// </summary>
        [OptionalField]
        private string _monitoringUserName = "root";
        [OptionalField]
        private string _monitoringPass = string.Empty;
        [OptionalField]
        private string _monitoringUrl = string.Empty;
        [OptionalField]
        private bool _monitoringIsEnabled;
        /// <summary>
        /// Push interval in milliseconds, 2000 by default; the setter accepts any int, including
        /// zero or a negative value.
        /// </summary>
        [OptionalField]
        private int _monitoringPushIntervalMs = 2000;
        /// <summary>
        /// The setter replaces the list reference, so a caller still holding the old list no longer
        /// sees the current one.
        /// </summary>
        [OptionalField]
        private List<Guid> _serverForMonitoring = new List<Guid>();
        [OptionalField]
        private bool _monitoringNewServerEnabled;
        [OptionalField]
        private Proxy.ProxySettings _proxySettings = new Proxy.ProxySettings();

        public string MonitoringUserName
        {
            get { return _monitoringUserName; }
        }

        public string MonitoringPass
        {
            get
            {
                return _monitoringPass;
            }
            set
            {
                _monitoringPass = value;
            }
        }

        public string MonitoringUrl
        {
            get
            {
                return _monitoringUrl;
            }
            set
            {
                _monitoringUrl = value;
            }
        }

        public bool MonitoringIsEnabled
        {
            get
            {
                return _monitoringIsEnabled;
            }
            set
            {
                _monitoringIsEnabled = value;
            }
        }

        public int MonitoringPushIntervalMs
        {
            get
            {
                return _monitoringPushIntervalMs;
            }
            set
            {
                _monitoringPushIntervalMs = value;
            }
        }

        public List<Guid> ServerForMonitoring
        {
            get
            {
                return _serverForMonitoring;
            }
            set
            {
                _serverForMonitoring = value;
            }
        }

        public bool MonitoringNewServerEnabled
        {
            get
            {
                return _monitoringNewServerEnabled;
            }
            set
            {
                _monitoringNewServerEnabled = value;
            }
        }

        public Proxy.ProxySettings ProxySettings
        {
            get
            {
                return _proxySettings;
            }
            set
            {
                _proxySettings = value;
            }
        }

        /// <summary>
        /// An optional field absent from the data comes back null, so an empty ProxySettings is put
        /// in its place and ProxySettings stays non-null after loading.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (_proxySettings == null)
            {
                _proxySettings = new Proxy.ProxySettings();
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class CloudArchiveInfo
    {
        /// <summary>
        /// Public fields rather than properties; nothing checks that the beginning point comes
        /// before the ending point.
        /// </summary>
        public DateTime beginningPoint;
        public DateTime endingPoint;
        public Guid serverId;
        public Guid channelId;
    }

    [Serializable]
    [GardalorSerializable]
    public class MDZoneDef
    {
        /// <summary>
        /// Lower and upper bounds that the MinObjWidth and MinObjHeight setters clamp to.
        /// </summary>
        public const float MinRequiredObjSizeConstant = 0.01f;
        public const float MaxRequiredObjSizeConstant = 1.0f;

        /// <summary>
        /// Default mask size is 30 rows by 40 columns, used by CreateStandartFullFrameMap.
        /// </summary>
        private const int DefaultMapWidth = 40;
        private const int DefaultMapHeight = 30;
        
        private string name;
        [OptionalField]
        private Guid _zoneId;

        /// <summary>
        /// Mask indexed as [row, column]; mapWidth caches its second dimension and mapHeight its
        /// first, and both stay in step only when the array is assigned through Map.
        /// </summary>
        protected byte[,] map;
        protected int mapWidth;
        protected int mapHeight;

        /// <summary>
        /// These 0.05 defaults skip the setters' clamping but already lie inside the 0.01..1.0
        /// range.
        /// </summary>
        protected float minObjWidth = 0.05f;
        protected float minObjHeight = 0.05f;

        #region ----- CTRS -----

        /// <summary>
        /// Both constructors build the full 30x40 mask of ones; this one also makes a fresh zone
        /// id, while the other keeps the id it is given.
        /// </summary>
        public MDZoneDef()
        {
            CreateStandartFullFrameMap();
            _zoneId = Guid.NewGuid();
        }

        public MDZoneDef(Guid zoneId)
        {
            CreateStandartFullFrameMap();
            _zoneId = zoneId;
        }

        #endregion

        #region ----- PROPS -----

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Guid ZoneId
        {
            get { return _zoneId; }
            set { _zoneId = value; }
        }

        /// <summary>
        /// Assigning a new array recomputes both cached sizes from it, e.g. a [20, 50] array gives
        /// MapHeight 20 and MapWidth 50; a null value throws NullReferenceException at GetLength.
        /// </summary>
        public byte[,] Map
        {
            get { return map; }
            set
            {
                map = value;
                mapWidth = map.GetLength(1);
                mapHeight = map.GetLength(0);
            }
        }

        public int MapWidth
        {
            get { return mapWidth; }
        }

        public int MapHeight
        {
            get { return mapHeight; }
        }

        public float MinObjWidth
        {
            get { return minObjWidth; }
            // Clamps into [0.01, 1.0]: 1.5 becomes 1.0 and 0.001 becomes 0.01; a NaN value fails
            // both comparisons and is stored unchanged.
            set
            {
                minObjWidth = value;
                if (minObjWidth > MaxRequiredObjSizeConstant)
                {
                    minObjWidth = MaxRequiredObjSizeConstant;
                }
                if (minObjWidth < MinRequiredObjSizeConstant)
                {
                    minObjWidth = MinRequiredObjSizeConstant;
                }
            }
        }

        public float MinObjHeight
        {
            get { return minObjHeight; }
            // Same clamping as MinObjWidth, applied to the height.
            set
            {
                minObjHeight = value;
                if (minObjHeight > MaxRequiredObjSizeConstant)
                {
                    minObjHeight = MaxRequiredObjSizeConstant;
                }
                if (minObjHeight < MinRequiredObjSizeConstant)
                {
                    minObjHeight = MinRequiredObjSizeConstant;
                }
            }
        }

        #endregion

        #region ----- ANOTHER METHODS -----

        /// <summary>
        /// Writes the id field directly and skips the ZoneId property; because of the Obsolete
        /// attribute, every call site gets a compiler warning.
        /// </summary>
        [Obsolete("Не использовать нигде, кроме SecChannel.OnDeserialized")]
        internal void ChangeZoneInOnDeserializedOnly(Guid newZoneId)
        {
            _zoneId = newZoneId;
        }

        /// <summary>
        /// Returns the name, which stays null until it is assigned.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The default constructor first builds a full mask and a new id, and the initializer then
        /// overwrites both with the zone base's values. The mask array itself is shared with
        /// zoneBase, not copied. Both minimum sizes are set to 0.04, which lies inside the clamp
        /// range.
        /// </summary>
        public static MDZoneDef CreateFromZoneBase(GUISDK.ZoneBase zoneBase)
        {
            return new MDZoneDef()
            {
                Name = zoneBase.Name,
                ZoneId = zoneBase.Id,
                Map = zoneBase.Map,
                MinObjHeight = 0.04f, MinObjWidth = 0.04f
            };
        }
        
        /// <summary>
        /// Goes through the Map setter so that mapWidth and mapHeight become 40 and 30 before
        /// FillMap sets every cell to 1.
        /// </summary>
        private void CreateStandartFullFrameMap()
        {
            Map = new byte[DefaultMapHeight, DefaultMapWidth];
            FillMap();
        }

        private void FillMap()
        {
            for (int i = 0; i < map.GetLength(0); i++)
            {
                for (int j = 0; j < map.GetLength(1); j++)
                {
                    map[i, j] = 1;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Устарело, тревожные ячейки хранятся в видах
    /// </summary>
    [Obsolete("Устарело, тревожные ячейки хранятся в видах")]
    [Serializable]
    [GardalorSerializable]
    public class MonitoringAlarmCellsConfig
    {
        /// <summary>
        /// The dictionary has no accessor in this class; the class only makes sure that it is
        /// non-null after loading.
        /// </summary>
        [OptionalField]
        private Dictionary<GridTypes, List<int>> _monitoringAlarmCellsConfig = new Dictionary<GridTypes, List<int>>();
        
        /// <summary>
        /// Replaces a null dictionary, as left when the optional field is missing from the data,
        /// with an empty one.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (_monitoringAlarmCellsConfig == null)
            {
                _monitoringAlarmCellsConfig = new Dictionary<GridTypes, List<int>>();
            }
        }
    }
}
