/*
 * Plain serializable record for one exported event row, which SpecialEventExporter.LoadPage fills
 * from an archived event's fields and hands to the result callback.
 */
using System;

namespace Gardalor.Analysis.AutoVPRSCommon
{
    [Serializable]
    public class AutoVPRSExportResult
    {
        public DateTime TimeUtc { get; set; }

        public string PlateText { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        public string Groups { get; set; }

        public string PlateTextFormat { get; set; }

        public double Reliability { get; set; }

        public double Speed { get; set; }

        public string Carbrand { get; set; }

        public string Carcolor { get; set; }

        /// <summary>
        /// Holds the enum member name, or an empty string when no member matches the stored value.
        /// </summary>
        public string Direction { get; set; }
    }
}
