using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SelfDiagnosticsIssueCode = Gardalor.SelfDiagnostics.Issues.IssueCode;

namespace Gardalor.SelfDiagnostics
{
    /// <summary>
    /// Информация о SelfDiagnosticsIssue 
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SelfDiagnosticsIssue
    {
        private SelfDiagnosticsIssueCode _selfDiagnosticsIssueCode;
        private SelfDiagnosticsIssueStatus _selfDiagnosticsIssueStatus;
        private DateTime _dateTime;
        private string _data;
        private string _initiator;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public SelfDiagnosticsIssue()
        {
            // New issues are stamped in UTC; callers copying from another issue overwrite this
            // with the source time.
            DateTime = DateTime.UtcNow;
            // Undeclared marks an arbitrary test with no catalogued code.
            SelfDiagnosticsIssueCode = SelfDiagnosticsIssueCode.Undeclared;
        }

        /// <summary>
        /// Код проблемы. Если представляет собой каталогизированную проблему, то уникальное целочисленное значение,
        /// если произвольный тест - значение SelfDiagnosticsIssueCode.Undeclared.
        /// </summary>
        [JsonProperty(PropertyName = "IssueCode")]
        public SelfDiagnosticsIssueCode SelfDiagnosticsIssueCode
        {
            // Serialized as "IssueCode" in its numeric form, since only Description carries the
            // string converter.
            get { return _selfDiagnosticsIssueCode; }
            set { _selfDiagnosticsIssueCode = value; }
        }

        /// <summary>
        /// Статус проблемы.
        /// </summary>
        [JsonProperty(PropertyName = "IssueStatus")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SelfDiagnosticsIssueStatus SelfDiagnosticsIssueStatus
        {
            // Serialized as the enum name, for example "Resolved", rather than its number.
            get { return _selfDiagnosticsIssueStatus; }
            set { _selfDiagnosticsIssueStatus = value; }
        }

        /// <summary>
        /// Описание проблемы. Рассчитано на user-friendly вывод.
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SelfDiagnosticsIssueCode Description
        {
            // Read-only mirror of the issue code, written to JSON by name so the output has both
            // the number under "IssueCode" and the name under "Description". It has no setter, so
            // it does not change the code on deserialization.
            get { return _selfDiagnosticsIssueCode; }
        }

        /// <summary>
        /// Источник проблемы. Способ однозначно идентификации обнаружившего проблему компонента
        /// </summary>
        public string Initiator
        {
            get { return _initiator; }
            set { _initiator = value; }
        }

        /// <summary>
        /// Дата и время обнаружения проблемы
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        /// <summary>
        /// Произвольная информация
        /// </summary>
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
