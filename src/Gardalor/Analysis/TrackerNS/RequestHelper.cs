/*
 * Reads people-counting records from the archive. GetPeopleCounters searches one channel's
 * PeopleCountingEvent records from DateTime.MinValue up to the given time, then unwraps the first
 * returned event through GetCorrectResult. A second path builds SQL text that groups records into
 * time buckets. GetSelectString joins the channel ids into an OR filter and fills RawSelectPattern
 * with ToBinary bounds and a bucket width from ConvertToBinary. PCSelectionComparer orders the
 * resulting rows by bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
	public class RequestHelper
	{
		/// <summary>
		/// {0} and {1} are the start and end bounds, {2} is the bucket width and {3} is the channel
		/// filter. The first column divides each record's offset from the start by the width, and
		/// group by 1 groups on it.
		/// </summary>
		private const string RawSelectPattern =
			"select " +
			" ((a.timestmp - {0}) / {2}), " +
			"MAX(INCOUNT), " +
			"MAX(OUTCOUNT), " +
			"MAX(TIMESTMP) " +
			"from " +
			"peoplecounting a " +
			"where " +
			"( {3} )" +
			" and " +
			"(a.timestmp >= {0}) and (a.timestmp <= {1}) " +
			"group by 1";

		private static readonly PCSelectionComparer Comparer = new PCSelectionComparer();

		private static readonly Guid SearchTypeGuid = typeof(PeopleCountingEvent).GUID;

		public static readonly Guid SearchTypeGuidRawSelection = typeof(PcSelectionResultEvent).GUID;

		private static bool IsCorrectResult(FindSpecialEventsResult raceR)
		{
			// A null result, null Events or an empty array all count as incorrect.
			return !(raceR == null || raceR.Events == null || raceR.Events.Length == 0);
		}


		public static PeopleCountingEvent GetCorrectResult(FindSpecialEventsResult raceR)
		{
			PeopleCountingEvent res = null;
			if (IsCorrectResult(raceR))
			{
				// Only the first event is taken; a RawEvent that is not a PeopleCountingEvent
				// throws InvalidCastException here.
				res = (PeopleCountingEvent)raceR.Events[0].RawEvent;
			}

			return res;
		}

		private class PCSelectionComparer : IComparer<PcSelectionResultEvent>
		{
			public int Compare(PcSelectionResultEvent x, PcSelectionResultEvent y)
			{
				// Sorts ascending by DeltaTicks; equal buckets return -1, never 0.
				if (x.DeltaTicks > y.DeltaTicks)
				{
					return 1;
				}
				return -1;
			}
		}


		// Для raw selection

		private static long ConvertToBinary(TimeSpan delta)
		{
			// A negative delta, or one that reaches past DateTime.MaxValue, throws
			// ArgumentOutOfRangeException here.
			var dt = DateTime.MinValue + delta;
			var dtTicks = dt.ToBinary();
			var min = DateTime.MinValue.ToBinary();

			// MinValue has Unspecified kind, whose ToBinary is its tick count, so the difference
			// equals delta.Ticks; one hour gives 36000000000.
			return dtTicks - min;
		}

		private static string GetSelectString(IEnumerable<Guid> channels, DateTime t0, DateTime tk, TimeSpan delta)
		{
			var builder = new StringBuilder();
			var first = true;

			foreach (Guid channel in channels)
			{
				// The separator goes before every channel but the first.
				if (!first)
				{
					builder.Append(" OR ");
				}

				builder.Append(" SRCID = ");
				// The Guid's 16 bytes are turned into text with the default encoding, and single
				// quotes are doubled at 288 so the SQL literal stays closed.
				var source = Encoding.Default.GetString(channel.ToByteArray());
				builder.Append("'");
				builder.Append(source.Replace("'", "''"));
				builder.Append("'");
				first = false;
			}

			// ToBinary encodes the DateTime's Kind along with its ticks, so the bounds depend on
			// how t0 and tk were created.
			var t0Bin = t0.ToBinary();
			var tkBin = tk.ToBinary();
			var deltaBin = ConvertToBinary(delta);

			return string.Format(RawSelectPattern, t0Bin, tkBin, deltaBin, builder.ToString());
		}


		// Из принятого ответа получает первый результат (таким образом получаем свежую модель входов и выходов канала)
		public static PeopleCountingEvent GetPeopleCounters(IArchiveEventsReader reader, Guid channel, DateTime searchTime)
		{
			var searchType = typeof(PeopleCountingEvent).GUID;
			var searchChannels = new List<Guid>{channel};
			var searchStart = DateTime.MinValue;
			var searchStop = searchTime;

			var spl = new SpecialEventsSearchParams(searchChannels.ToSelectedItemsStrict(), searchType, SelectedItems<EventCategories>.CreateAll(), searchStart, searchStop, false, 0, 1, null, null, true, null);
			// A null reader skips the search and yields null through GetCorrectResult.
			return GetCorrectResult(reader?.FindSpecialEvents(spl));
		}
	}
}
