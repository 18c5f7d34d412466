/*
 * A scheduled-report action that holds report settings, SMTP server choices, mail details and an
 * analyst id for emailing a report. Run only re-anchors the report period at the current UTC time.
 * CreateReportSettingsForSend builds the actual send request. Report settings and SMTP servers are
 * not written by the standard serializer. The settings travel as a type-tagged JSON string
 * restricted by a custom binder, and the servers are saved and reloaded through
 * SmtpServersProvider. Initialize must run before the servers or JSON-stored settings are used.
 */
using System;
using System.Collections.Generic;
using ApplicationFrame;
using Localization;
using Gardalor.Archiving;
using System.Xml;
using System.Xml.Schema;
using Gardalor.Email;
using Gardalor.RealTimeFrameProviding;
using System.Security.Principal;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Gardalor.Action_;
using Newtonsoft.Json;
using System.Runtime.Serialization.Formatters;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    [ActionTargetHost(ActionTarget.Server)]
    [ActionGUILocalizedName("Common.Action.SendReportAction")]
    [Guid("46DCFE95-DA19-464D-AD29-3BEFA0043174")]
    [ActionNotUsedInScenarios]
    public class MailSendScheduledReportAction : InternalAction, ISendScheduledReportAction
    {
        /// <summary>
        /// Injected config source, read by the single-argument Initialize overload to build the
        /// SMTP provider.
        /// </summary>
        [NonSerialized]
        [InjectableField]
        protected Config.ICommonConfigReader _commonConfigReader;
        private Guid _analystForReportId;
        private Guid _actionId;
        [NonSerialized]
        private List<SmtpServer> _smtpServers = null;
        private MailInfo _mailInfo = null;
        [NonSerialized]
        private IScheduledReportSettings _reportSettings;
        private int _selectedServerIndex;
        private string _reportSettingsJsonString;

        [NonSerialized]
        internal Archiving.IArchiveEventsReader ArchiveEventsReader;

        [NonSerialized]
        private SmtpServersProvider _smtpServersProvider;


        public MailInfo MailInfo
        {
            get { return _mailInfo; }
            set { _mailInfo = value; }
        }

        public int SelectedServerIndex
        {
            get
            {
                return _selectedServerIndex;
            }
            set
            {
                _selectedServerIndex = value;
            }
        }

        public virtual List<SmtpServer> SmtpServers
        {
            get { return _smtpServers; }
            set { _smtpServers = value; }
        }

        /// <summary>
        /// All four must hold: settings exist and are valid, mail info exists and is valid, a
        /// server index other than -1 is chosen, and the analyst id is set.
        /// </summary>
        public override bool IsConfigurated
        {
            get
            {
                if (ReportSettings == null)
                {
                    return false;
                }

                var mailIsValid = _mailInfo != null && _mailInfo.IsValid();
                var serverIsSet = SelectedServerIndex != -1;
                var analystIsSet = _analystForReportId != Guid.Empty;
                return serverIsSet && mailIsValid && analystIsSet && ReportSettings.IsValid();
            }
        }

        public override string Description
        {
            get { return Strings.Common.Action.EmailToLabel + " " + _mailInfo.AddressTo; }
        }

        /// <summary>
        /// A getter-only auto-property with no initializer, so it always returns false.
        /// </summary>
        public override bool IsChannelIndependent { get; }

        /// <summary>
        /// Assigned once in InitializeAction when empty, and serialized, so it stays the same
        /// across save and reload.
        /// </summary>
        public Guid ActionId
        {
            get { return _actionId; }
        }

        public virtual IScheduledReportSettings ReportSettings
        {
            get
            {
                return _reportSettings;
            }
            set
            {
                _reportSettings = value;
            }
        }

        public Guid AnalystId
        {
            get { return _analystForReportId; }
            set { _analystForReportId = value; }
        }

        /// <summary>
        /// Returns a single mail entry that uses the server at SelectedServerIndex, so the SMTP
        /// list must already be loaded by Initialize.
        /// </summary>
        public virtual IEnumerable<IScheduledReportSettingsForSend> CreateReportSettingsForSend()
        {
            return new List<IScheduledReportSettingsForSend>
            {
                new MailScheduledReportSettingsForSend(_reportSettings, _smtpServers[SelectedServerIndex], _mailInfo, _analystForReportId)
            };
        }

        /// <summary>
        /// Nothing is sent here; the period is rebuilt from the current UTC time with its existing
        /// length.
        /// </summary>
        public override void Run(CoreEvent chEvent)
        {
            var now = DateTime.UtcNow;
            ReportSettings.Period = new ReportPeriod(now, ReportSettings.Period.PeriodLength);
        }

        public void Initialize(IActionHost host, Config.CommonConfig config)
        {
            // Base initialization runs first, then the action's own state is restored from config.
            base.Initialize(host);
            
            InitializeAction(config);
        }

        public override void Initialize(IActionHost host)
        {
            // Requires _commonConfigReader to have been injected before this overload is called.
            var config = _commonConfigReader.GetCommonConfig();
            Initialize(host, config);
        }

        /// <summary>
        /// Runs before formatter serialization. A JSON failure is logged and leaves the previous
        /// string in place. Serializing also writes the current SMTP servers through the provider,
        /// if one exists.
        /// </summary>
        [OnSerializing]
        protected void OnSerializingMethod(StreamingContext context)
        {
            try
            {
                if (_reportSettings != null)
                {
                    _reportSettingsJsonString = SerializeObjWithTypeInfo(_reportSettings);
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Failed to save scheduled report settings");
            }

            if (_smtpServersProvider != null && _smtpServers != null)
            {
                _smtpServersProvider.SaveSmtpServers(_smtpServers);
            }
        }
        
        private void InitializeAction(Config.CommonConfig config)
        {
            // The provider is created first because the SMTP fallback at the end of this method
            // reads from it.
            _smtpServersProvider = new SmtpServersProvider(config);

            try
            {
                // JSON is decoded only when no settings object is held yet, so settings already
                // set in memory take precedence. A decode failure is logged and leaves the
                // settings null.
                if (_reportSettings == null && !string.IsNullOrEmpty(_reportSettingsJsonString))
                {
                    _reportSettings = DeserializeObjWithTypeInfo<IScheduledReportSettings>(_reportSettingsJsonString);
                }
            }
            catch(Exception ex)
            {
                LogHost.LogException(ex, "Failed to read scheduled report settings");
            }

            if (_actionId == Guid.Empty)
            {
                _actionId = Guid.NewGuid();
            }

            if (_smtpServers == null)
            {
                _smtpServers = _smtpServersProvider.GetSmtpServers();
            }
        }

        private static string SerializeObjWithTypeInfo(object obj)
        {
            return JsonConvert.SerializeObject(obj, GetSerializerSettings());
        }

        private static T DeserializeObjWithTypeInfo<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, GetSerializerSettings());
        }

        /// <summary>
        /// TypeNameHandling.All writes full type names into the JSON so the interface-typed
        /// settings can be rebuilt. The binder limits which of those names may be loaded.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Full,
                Binder = new ReportSettingsBinder()
            };
        }

        /// <summary>
        /// Each type name found in the JSON is resolved normally and then rejected with a
        /// JsonSerializationException unless IsAllowedType accepts it.
        /// </summary>
        private sealed class ReportSettingsBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowedType(type))
                {
                    throw new JsonSerializationException("Type is not allowed: " + typeName);
                }
                return type;
            }

            private static bool IsAllowedType(Type type)
            {
                if (type == null)
                {
                    return false;
                }
                // Arrays are judged by their element type, so Guid[] passes and an array of an
                // outside type does not.
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid))
                {
                    return true;
                }
                var ns = type.Namespace ?? string.Empty;
                // Types in the Gardalor namespace tree, or any IScheduledReportSettings
                // implementation, count as the program's own.
                var isOwnType = ns == "Gardalor" || ns.StartsWith("Gardalor.", StringComparison.Ordinal) || typeof(IScheduledReportSettings).IsAssignableFrom(type);
                if (type.IsGenericType)
                {
                    // The generic definition must be an own type, a System.Collections.Generic
                    // type or Nullable, and every type argument is checked recursively. So
                    // List<Guid> passes, while a list of a type from another namespace is
                    // rejected.
                    var allowedDefinition = isOwnType || ns == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>);
                    return allowedDefinition && type.GetGenericArguments().All(IsAllowedType);
                }
                return isOwnType;
            }
        }
    }
}
