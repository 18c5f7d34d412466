/*
 * Holds the list of monitoring zones for this analyser. The copy constructor builds a new
 * MonitoringZone for each source zone from its map, name, inactive time and id, so the two lists
 * do not share zone objects. DefaultSettings supplies a single default zone, and the copy
 * constructor uses it whenever the source is null.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Analysis.ActivityMonitoring
{
	// Настройки зон мониторинга
	[Serializable]
	public class ActivityMonitoringSettings
	{
	    private List<MonitoringZone> _monitoringZones;

        public List<MonitoringZone> MonitoringZones
		{
			get
			{
				return _monitoringZones;
			}
			set
			{
				_monitoringZones = value;
			}
		}

		// Параметр-конструктор для сериализации/десериализации
		private ActivityMonitoringSettings()
		{
		}

        // Копирующий конструктор
        public ActivityMonitoringSettings(ActivityMonitoringSettings oldSettings)
        {
            // A null source is replaced by the defaults, and a null zone list is treated as empty.
            if (oldSettings == null)
                oldSettings = DefaultSettings();

            _monitoringZones = new List<MonitoringZone>();
            foreach (var zone in oldSettings.MonitoringZones ?? new List<MonitoringZone>())
            {
                // Copying through this constructor re-clamps InactiveTime to 10 s..8 h and resets
                // Activity, ActivityState and Alpha to their defaults. Id is the only extra field
                // carried over.
                var zoneCopy = new MonitoringZone(zone.Map, zone.Name, zone.InactiveTime) { Id = zone.Id };
                _monitoringZones.Add(zoneCopy);
            }
        }

		// Возвращает настройки по умолчанию
		public static ActivityMonitoringSettings DefaultSettings()
		{
			return new ActivityMonitoringSettings
			{
				_monitoringZones = new List<MonitoringZone>() { new MonitoringZone() }
			};
		}
	}
}
