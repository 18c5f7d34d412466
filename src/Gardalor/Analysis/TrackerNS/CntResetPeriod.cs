using System;
using static Localization.Strings.GUI.Tracker;

namespace Gardalor.Analysis.TrackerNS
{
	/// <summary>
	/// Периоды сброса счетчиков входов-выходов
	/// </summary>
	public struct CntResetPeriod
	{
		/// <summary>
		/// Период сброса
		/// </summary>
		public CntResetPeriodType RPType;
		/// <summary>
		/// Период
		/// </summary>
		public TimeSpan Period;
		/// <summary>
		/// Имя для показывания пользователю
		/// </summary>
		public String Name;
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="rpType"></param>
		public CntResetPeriod(CntResetPeriodType rpType)
		{
			RPType = rpType;
			// Zero period together with rpNoReset means counters are never reset; any value
			// outside the four cases keeps this zero period and an empty name.
			Period = new TimeSpan(0);
			Name = "";
			switch (rpType)
			{
				case CntResetPeriodType.rpNoReset:
					Period = new TimeSpan(0);
					Name = ZeroTimeSetterPCControl.ResetPeriodNoReset;
					break;
				case CntResetPeriodType.rp12Hour:
					// TimeSpan(days, hours, minutes, seconds): here 0 days and 12 hours.
					Period = new TimeSpan(0,12,0,0);
					Name = ZeroTimeSetterPCControl.ResetPeriod12Hour;
					break;
				case CntResetPeriodType.rp1Day:
					Period = new TimeSpan(1,0,0,0);
					Name = ZeroTimeSetterPCControl.ResetPeriod1Day;
					break;
				case CntResetPeriodType.rp7Day:
					Period = new TimeSpan(7,0,0,0);
					Name = ZeroTimeSetterPCControl.ResetPeriod7Day;
					break;
			}
		}
	}
}
