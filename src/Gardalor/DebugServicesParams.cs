/*
 * Serializable debug setting that holds the archive episodes agent port as a string, defaulting to
 * "8877". The field is OptionalField, so serialized data without it still deserializes.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    [GardalorSerializable]
    [Serializable]
    public class DebugServicesParams
    {
        [OptionalField]
        private string _archiveEpisodesAgentPort;


        public DebugServicesParams()
        {
            ArchiveEpisodesAgentPort = "8877";
        }


        public string ArchiveEpisodesAgentPort
        {
            get
            {
                return _archiveEpisodesAgentPort;
            }
            set
            {
                _archiveEpisodesAgentPort = value;
            }
        }
    }
}
