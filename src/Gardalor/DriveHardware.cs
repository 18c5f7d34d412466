/*
 * Holds a drive's descriptive strings (id, name, size, description, interface type) and its list
 * of partitions as a serializable record. Every field is optional, so serialized data lacking a
 * member still loads, and the deserialization callback replaces a null partition list with an
 * empty one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor
{
    [Serializable]
    [GardalorSerializable]
    public class DriveHardware
    {
        [OptionalField]
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [OptionalField]
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [OptionalField]
        private string size;
        public string Size
        {
            get { return size; }
            set { size = value; }
        }

        [OptionalField]
        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [OptionalField]
        private string interfaceType;
        public string InterfaceType
        {
            get { return interfaceType; }
            set { interfaceType = value; }
        }

        [OptionalField]
        private List<DrivePartition> partitions = new List<DrivePartition>();
        public List<DrivePartition> Partitions
        {
            get { return partitions; }
            set { partitions = value; }
        }

        /// <summary>
        /// Formatters that build objects without running constructors skip the field initializer,
        /// so a stream with no partitions entry leaves the list null until this runs.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (partitions == null)
            {
                partitions = new List<DrivePartition>();
            }
        }
    }
}
