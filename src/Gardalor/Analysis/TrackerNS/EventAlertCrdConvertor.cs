/*
 * Converts one coordinate between three linear scales: database ints, where int.MaxValue stands
 * for the full extent, interface doubles, where 1.0 does, and library ushorts, where 65000 does.
 */
using System;

namespace Gardalor.Analysis.TrackerNS
{
	public static class EventAlertCrdConvertor
	{
		private const double MaxIfaceCrd = 1.0;
		private const int MaxIntCrd = int.MaxValue;
		private const ushort MaxLibCrd = 65000;

		public static double ConvertDatabaseToIfaseCrd(int dbCrd)
		{
			return dbCrd*MaxIfaceCrd/MaxIntCrd;
		}

		public static int ConvertIfaceToDatabaseCrd(double ifaceCrd)
		{
			return (int) (Math.Round(ifaceCrd*MaxIntCrd/MaxIfaceCrd));
		}

		public static double ConvertLibToIfaceCrd(ushort crd, double scale)
		{
			return scale*crd/MaxLibCrd;
		}

		public static double ConvertRelToIfaceCrd(double crd, double scale)
		{
			return crd*scale;
		}

		public static ushort ConvertDBToLib(int dbCrd)
		{
			// For example, int.MaxValue / 2, which is 1073741823, gives 32499.98 and rounds to
			// 32500; converting that back at 93 gives 1073741823.5, which Math.Round takes to the
			// even 1073741824.
			return (ushort) (Math.Round(((double) dbCrd)*MaxLibCrd/MaxIntCrd));
		}

		public static int ConvertLibToDB(ushort libCrd)
		{
			return (int) (Math.Round((double)libCrd * MaxIntCrd / MaxLibCrd));
		}
	}
}
