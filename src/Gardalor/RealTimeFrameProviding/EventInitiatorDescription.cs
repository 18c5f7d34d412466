/*
 * Describes an event initiator type for reflection-based filling: each field description pairs a
 * name and archive data type with the FieldInfo to write, and the initiator description groups
 * these under an id and type. FieldsDescription is a SortedDictionary keyed by int, so enumeration
 * runs in ascending key order, which is the order EventInitiatorCompiler.Compile uses to assign
 * its positional parameters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Gardalor.Archiving;

namespace Gardalor.RealTimeFrameProviding  {
	public class EventInitiatorFieldDescription {
		public readonly string Name;
		public readonly ArchiveDbDataType Type;
		public readonly FieldInfo FieldInfo;
		
		public EventInitiatorFieldDescription(string name, ArchiveDbDataType type, FieldInfo fieldInfo) {
			Name = name;
			Type = type;
			FieldInfo = fieldInfo;
		}
	}

	public class EventInitiatorDescription {
		public readonly Guid EventInitiatorId;
		public readonly Type EventInitiatorType;
		
		/// <summary>
		/// The three description arguments must be non-null, otherwise ArgumentNullException; the
		/// id and type are stored unchecked.
		/// </summary>
		public EventInitiatorDescription(Guid eventInitiatorId, Type eventInitiatorType, SortedDictionary<int, EventInitiatorFieldDescription> fieldsDescription, EventInitiatorFieldDescription eventInitiatorTypeDescription, EventInitiatorFieldDescription eventInitiatorIdDescription) {
			
			if (fieldsDescription == null)
				throw new ArgumentNullException("fieldsDescription");
			
			if (eventInitiatorTypeDescription == null)
				throw new ArgumentNullException("eventInitiatorTypeDescription");

			if (eventInitiatorIdDescription == null)
				throw new ArgumentNullException("eventInitiatorIdDescription");
			
			EventInitiatorId = eventInitiatorId;
			EventInitiatorType = eventInitiatorType;
			_fieldsDescription = fieldsDescription;
			EventInitiatorTypeDescription = eventInitiatorTypeDescription;
			EventInitiatorIdDescription = eventInitiatorIdDescription;
		}

		/// <summary>
		/// Kept by reference, not copied, so later changes by the caller show through
		/// FieldsDescription.
		/// </summary>
		private readonly SortedDictionary<int, EventInitiatorFieldDescription> _fieldsDescription;

		public SortedDictionary<int, EventInitiatorFieldDescription> FieldsDescription {
			get {
				return _fieldsDescription;
			}
		}

		public readonly EventInitiatorFieldDescription EventInitiatorTypeDescription;
		public readonly EventInitiatorFieldDescription EventInitiatorIdDescription;
	}
}
