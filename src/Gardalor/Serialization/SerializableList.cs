using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.Serialization
{
	/// <summary>
	/// add for [Serializable] + Gardalor.Serialization
	/// serializable List
	/// (Do not forget implement ISerializable where data need serialize
	/// 
	/// protected SWCConfElement(SerializationInfo info, StreamingContext context)
	/// { // deserialization constructor
	/// 
	/// info.AddValue("Creator", _creator, typeof(_IDataCreator)); – serialization
	/// 
	/// _creator = (_IDataCreator)info.GetValue("Creator", typeof(_IDataCreator)); – deserialization
	/// 
	/// }
	/// 
	/// public void GetObjectData(SerializationInfo info, StreamingContext context)
	/// { 
	/// 
	/// }
	/// 
	/// )
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class SerializableList<T> : List<T>, ISerializable
	{
		private const string SizeName    = "Size";
		private const string ElementName = "Element";

		// constructors
		public SerializableList()
		{
		} // SerializableList

		public SerializableList(IEnumerable<T> list) : base(list)
		{
		} // SerializableList

		/// <summary>
		/// Rebuilds the list from "Size" plus "Element0".."ElementN-1", the same keys that
		/// GetObjectData writes.
		/// </summary>
		protected SerializableList(SerializationInfo info, StreamingContext context)
		{
			// Get the collection size.
			var size = info.GetInt32(SizeName);

			// Get the individual elements
			var arrElems = new T[size];
			// Each element is cast from the stored value; a missing key throws
			// SerializationException.
			for (var i = 0; i < size; i++)
			{
				arrElems[i] = (T)info.GetValue(ElementName + i, typeof (T));
			} // for

			// Add the elements to this collection.
			AddRange(arrElems);
		} // SerializableList

		// Implemetation of ISerializable

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Save the size of the collection
			info.AddValue(SizeName, Count);

			// Save the individual elements
			for (var i = 0; i < Count; i++)
			{
				// The keys must match the deserialization constructor. For example, three items
				// give Element0, Element1 and Element2.
				info.AddValue(ElementName + i.ToString(),
				              this[i], typeof (T));
			} // for
		} // GetObjectData
	} // SerializableList
}
