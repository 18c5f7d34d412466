/*
 * Records one action for telemetry: its message, its timestamp turned into text with the
 * millisecond date-time format, and an optional list of string parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class ActionInfo
    {
        public ActionInfo(string actionMessage, DateTime timestamp, params string[] parameters)
        {
            this.Message = actionMessage;
            this.TimeUtc = timestamp.ToString(DateTimeFormats.DateTimeMillisFormat);
            // A null array leaves Parameters null; otherwise the array is copied into a new list.
            this.Parameters = parameters != null ? parameters.ToList() : null;
        }

        public string Message { get; }
        public List<string> Parameters { get; }
        public string TimeUtc { get; }

        /// <summary>
        /// Follows the ShouldSerialize{Property} naming pattern and returns false when Parameters
        /// is null or empty, as when no parameters were passed.
        /// </summary>
        public bool ShouldSerializeParameters()
        {
            return Parameters != null && Parameters.Count > 0;
        }
    }
}
