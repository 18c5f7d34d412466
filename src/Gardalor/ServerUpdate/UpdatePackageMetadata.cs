/*
 * Describes an update package by its version string and server type. It converts to and from two
 * forms: XML through XmlSerializer, and a compact "v<version>_<servertype>" string. ToString
 * writes the compact form, and CreateFromString parses it back. TryCreateFromString wraps the
 * parser and turns any failure into a false result.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Gardalor.Server;

namespace Gardalor.ServerUpdate
{
    [Serializable]
    [GardalorSerializable]
    public class UpdatePackageMetadata
    {
        /// <summary>
        /// OptionalField lets binary deserialization accept streams that lack this field, leaving
        /// it at its default.
        /// </summary>
        [OptionalField]
        private string _version;
        [OptionalField]
        private ServerType _serverType;

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public ServerType ServerType
        {
            get { return _serverType; }
            set { _serverType = value; }
        }

        /// <summary>
        /// The server type is written through ServerType.ToString(true), and CreateFromString reads
        /// it back with ServerType.CreateFromString, so the two must stay compatible for a round
        /// trip.
        /// </summary>
        public override string ToString()
        {
            return $"v{Version}_{ServerType.ToString(true)}";
        }

        public string ToXmlString()
        {
            return XmlSerializationHelper.SerializeToXml(this);
        }

        /// <summary>
        /// XmlSerializer fills the public read/write properties Version and ServerType; malformed
        /// XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static UpdatePackageMetadata CreateFromXmlString(string xmlStr)
        {
            using (var stringReader = new StringReader(xmlStr))
            {
                var xmlSerializer = new XmlSerializer(typeof(UpdatePackageMetadata));
                return (UpdatePackageMetadata)xmlSerializer.Deserialize(stringReader);
            }
        }

        /// <summary>
        /// Parses the ToString form. Null, empty or whitespace input throws ArgumentException
        /// before any splitting.
        /// </summary>
        public static UpdatePackageMetadata CreateFromString(string str)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentException(nameof(str));
            }

            // Exactly one underscore is allowed, so a version or server-type text containing '_'
            // is rejected; "v1.2_A_B" splits into three parts and throws.
            var split = str.Split('_');
            if (split.Length != 2)
            {
                throw new ArgumentException($"Could not determine the version and type of server: {str}", nameof(str));
            }

            var versionStr = split.First();
            var serverTypeStr = split.Last();
            // Drops the first character whatever it is: for "v1.2.3_X" the version becomes
            // "1.2.3". An empty first part, as in "_X", makes Substring throw
            // ArgumentOutOfRangeException, which is not wrapped.
            var updateFileVersion = versionStr.Substring(1);
            var updateFileServerType = default(ServerType);

            // Only server-type parse errors are rewrapped here; the original exception stays as
            // the inner one.
            try
            { 
                updateFileServerType = ServerType.CreateFromString(serverTypeStr);
            }
            catch (Exception ex)
            {
                // Wraps any parse failure in GardalorException and keeps the original as the inner
                // exception.
                throw new GardalorException($"Failed to paint the server type from the line: {str}", ex);
            }

            var updatePackageMetadata = new UpdatePackageMetadata
            {
                ServerType = updateFileServerType,
                Version = updateFileVersion
            };

            return updatePackageMetadata;
        }

        /// <summary>
        /// Catches every exception from CreateFromString, including ArgumentException and
        /// GardalorException, and returns false with a null result instead of throwing.
        /// </summary>
        public static bool TryCreateFromString(string str, out UpdatePackageMetadata updatePackageMetadata)
        {
            try
            {
                updatePackageMetadata = CreateFromString(str);
                return true;
            }
            catch (Exception)
            {
                updatePackageMetadata = null;
                return false;
            }
        }
    }
}
