using System;
using System.Collections.Generic;
using static Localization.Strings;

namespace Gardalor.Analysis.TrackerNS
{
	/// <summary>
	/// Зона со связанными каналами для подсчета людей
	/// </summary>
	[Serializable]
	[GardalorSerializable] 
	public class PeopleCountingZone
	{
		private Guid _zoneId;
		private string _zoneName;
		private int _maxCount;
		private List<Guid> _attachedChannels;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="name"></param>
		public PeopleCountingZone(string name)
		{
			// Every new zone gets a fresh id; only the copy constructor keeps an existing one.
			_zoneId = Guid.NewGuid();
			_zoneName = name;
			_maxCount = 0;
			_attachedChannels = new List<Guid>();
		}
        /// <summary>
        /// Конструктор копирования
        /// </summary>
        /// <param name="other"></param>
		public PeopleCountingZone(PeopleCountingZone other)
		{
			_zoneId = other.ZoneId;
			_zoneName = other.ZoneName;
			_maxCount = other.MaxCount;
			// The channel list is copied, so changes to the copy do not change the source zone.
			_attachedChannels = new List<Guid>(other.AttachedChannels);
		}

		/// <summary>
		/// Id зоны
		/// </summary>
	    public Guid ZoneId
		{
			get { return _zoneId; }
		}

		/// <summary>
		/// Имя зоны
		/// </summary>
		public string ZoneName
		{
			get { return _zoneName; }
			set { _zoneName = value; }
		}

		/// <summary>
		/// Максимальное число людей в зоне (если 0 до, то не ограничено)
		/// </summary>
		public int MaxCount
		{
			// Zero means the zone has no limit on the number of people.
			get { return _maxCount; }
			set { _maxCount = value; }
		}

		/// <summary>
		/// Привязанные к зоне каналы
		/// </summary>
		public List<Guid> AttachedChannels
		{
			// The live list is returned, so callers add and remove channels directly on it.
			get { return _attachedChannels; }
		}

		public static PeopleCountingZone GetDefaultZone()
		{
			// The default name gets " 1" appended, as for the first zone.
			return new PeopleCountingZone(BrirarelSDK.ZoneDefaultName + " 1");
		}
	}
}
