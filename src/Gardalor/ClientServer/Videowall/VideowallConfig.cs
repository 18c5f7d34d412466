/*
 * Holds a videowall layout: a map from place number to monitor id, the UTC time of the change, and
 * the grid type. After deserialization the object repairs itself so the map is not null, the grid
 * type is a defined value, and every place number fits the grid. Equals compares the time, then
 * the grid type, then the map entry by entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.Videowall
{
	[Serializable]
	[GardalorSerializable]
	public class VideowallConfig : IEquatable<VideowallConfig>
	{
		[OptionalField]
		private Dictionary<int, Guid> _placeToMonitorsMap;

		[OptionalField]
		private readonly DateTime _changedTimeUtc;

		[OptionalField]
		private VideowallGridTypes _videowallGridType;

		public Dictionary<int, Guid> PlaceToMonitorsMap
		{
			get
			{
				return _placeToMonitorsMap;
			}
		}

		public DateTime ChangedTimeUtc
		{
			get
			{
				return _changedTimeUtc;
			}
		}

		public VideowallGridTypes VideowallGridType
		{
			get
			{
				return _videowallGridType;
			}
		}

		public VideowallConfig(Dictionary<int, Guid> placeToMonitorsMap, DateTime changedTimeUtc, VideowallGridTypes videowallGridType)
		{
			if (placeToMonitorsMap == null)
			{
				throw new ArgumentNullException("placeToMonitorsMap");
			}

			_placeToMonitorsMap = placeToMonitorsMap;
			_changedTimeUtc = changedTimeUtc;
			_videowallGridType = videowallGridType;
		}

		/// <summary>
		/// Example: with GridType2X6, GetGridSize gives 2 columns by 6 rows, so places 0 to 11 stay
		/// and keys such as 12 or -1 are removed.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			if (_placeToMonitorsMap == null)
			{
				_placeToMonitorsMap = new Dictionary<int, Guid>();
			}

			if (Enum.IsDefined(typeof(VideowallGridTypes), _videowallGridType) == false)
			{
				_videowallGridType = VideowallGridTypes.GridType2X6;
			}

			var mesh = VideowallGridSizes.GetGridSize(VideowallGridType);
			var maxPlaceNumber = mesh.Rows*mesh.Columns;

			// Keys are first collected into a list, because removing from the dictionary while
			// enumerating it would throw.
			var monitorsWithIncorrectPlacenumber = _placeToMonitorsMap
				.Where(monitor => monitor.Key >= maxPlaceNumber || monitor.Key < 0)
				.Select(monitor => monitor.Key)
				.ToList();

			foreach (var monitorPlacenumber in monitorsWithIncorrectPlacenumber)
			{
				_placeToMonitorsMap.Remove(monitorPlacenumber);
			}
		}

		public bool Equals(VideowallConfig other)
		{
			if (other == null)
			{
				return false;
			}

			if (ChangedTimeUtc != other.ChangedTimeUtc)
			{
				return false;
			}

			if (VideowallGridType != other.VideowallGridType)
			{
				return false;
			}

			// Once the time and grid type match, the same map instance, or two null maps, counts
			// as equal.
			if (ReferenceEquals(PlaceToMonitorsMap, other.PlaceToMonitorsMap))
			{
				return true;
			}

			if (other.PlaceToMonitorsMap == null)
			{
				return false;
			}

			// Equal counts, plus every key of the other map being present here with the same
			// value, mean both maps hold identical entries.
			if (other.PlaceToMonitorsMap.Count != PlaceToMonitorsMap.Count)
			{
				return false;
			}

			foreach (var pair in other.PlaceToMonitorsMap)
			{
				if (PlaceToMonitorsMap.ContainsKey(pair.Key) == false)
				{
					return false;
				}

				if (PlaceToMonitorsMap[pair.Key] != pair.Value)
				{
					return false;
				}
			}

			return true;
		}
	}
}
