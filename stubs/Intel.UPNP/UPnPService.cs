// Stand-in for Intel.UPNP, the Intel UPnP stack, which no registry serves: a service of a device
// found on the network. Its actions and state variables come from the service description
// (SCPD); actions are invoked over SOAP at the control URL; Subscribe asks the device (GENA) to
// send the evented state variables to a local listener. Written from its callers,
// Gardalor/Upnp/CpMacroscopServer.cs and ServerDiscoveryService.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Intel.UPNP
{
    public sealed class UPnPService
    {
        private const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly Dictionary<string, UPnPAction> _actions = new Dictionary<string, UPnPAction>();
        private readonly Dictionary<string, UPnPStateVariable> _stateVariables = new Dictionary<string, UPnPStateVariable>();
        private readonly object _subscriptionSync = new object();
        private string _subscriptionId;
        private Timer _renewalTimer;

        public delegate void UPnPEventSubscribeHandler(UPnPService sender, bool succeeded);

        public delegate void UPnPServiceInvokeHandler(UPnPService sender, string methodName, UPnPArgument[] arguments, object returnValue, object tag);

        public delegate void UPnPServiceInvokeErrorHandler(UPnPService sender, string methodName, UPnPArgument[] arguments, UPnPInvokeException error, object tag);

        internal UPnPService(UPnPDevice parentDevice, string serviceUrn, Uri controlUrl, Uri descriptionUrl, Uri eventUrl)
        {
            ParentDevice = parentDevice;
            ServiceURN = serviceUrn;
            ControlURL = controlUrl;
            SCPDURL = descriptionUrl;
            EventURL = eventUrl;
        }

        public event UPnPEventSubscribeHandler OnSubscribe;

        public UPnPDevice ParentDevice { get; }

        /// <summary>
        /// The version that ends the service type, "1" in urn:schemas-upnp-org:service:Name:1.
        /// </summary>
        public string Version => ServiceURN.Substring(ServiceURN.LastIndexOf(':') + 1);

        internal string ServiceURN { get; }

        internal Uri ControlURL { get; }

        internal Uri SCPDURL { get; }

        internal Uri EventURL { get; }

        public UPnPAction GetAction(string name)
        {
            UPnPAction action;
            lock (_actions)
                return _actions.TryGetValue(name, out action) ? action : null;
        }

        public UPnPStateVariable GetStateVariableObject(string name)
        {
            UPnPStateVariable variable;
            lock (_stateVariables)
                return _stateVariables.TryGetValue(name, out variable) ? variable : null;
        }

        /// <summary>
        /// The last value the device sent for the variable; null before the first event.
        /// </summary>
        public object GetStateVariable(string name)
        {
            return GetStateVariableObject(name)?.Value;
        }

        /// <summary>
        /// Makes an instance of type from its UPnP text form (base64 for byte[]); with no text, the
        /// type's default value.
        /// </summary>
        public static object CreateObjectInstance(Type type, string value)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string))
                return value;
            if (type == typeof(byte[]))
                return Convert.FromBase64String(value.Trim());
            if (type == typeof(bool))
                return value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || value.Trim().Equals("yes", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(Uri))
                return new Uri(value.Trim(), UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invokes the action and blocks until the device answers. The output arguments' DataValue
        /// is replaced by what the device returned; a failure throws UPnPInvokeException.
        /// </summary>
        public object InvokeSync(string actionName, UPnPArgument[] arguments)
        {
            var action = GetAction(actionName);
            if (action == null)
                throw new UPnPInvokeException(actionName, arguments, "The service has no action " + actionName);

            var body = new StringBuilder();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"").Append(SoapEnvelopeNamespace)
                .Append("\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:").Append(actionName)
                .Append(" xmlns:u=\"").Append(ServiceURN).Append("\">");
            foreach (var argument in action.InputArguments)
            {
                var given = arguments.FirstOrDefault(a => a.Name == argument);
                body.Append('<').Append(argument).Append('>')
                    .Append(SecurityElement.Escape(ToText(given?.DataValue)))
                    .Append("</").Append(argument).Append('>');
            }
            body.Append("</u:").Append(actionName).Append("></s:Body></s:Envelope>");

            XElement answer;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(ControlURL);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=\"utf-8\"";
                request.Headers.Add("SOAPACTION", "\"" + ServiceURN + "#" + actionName + "\"");
                var bytes = Encoding.UTF8.GetBytes(body.ToString());
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);

                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException error) when (error.Response != null)
                {
                    // A SOAP fault comes with status 500; its body says what failed.
                    response = error.Response;
                }
                answer = ReadSoapBody(response);
            }
            catch (Exception error)
            {
                throw new UPnPInvokeException(actionName, arguments, error.Message, error);
            }

            var fault = answer.Elements().FirstOrDefault(e => e.Name.LocalName == "Fault");
            if (fault != null)
            {
                var code = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "errorCode")?.Value;
                var description = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "errorDescription")?.Value;
                throw new UPnPInvokeException(actionName, arguments, "UPnP error " + code + ": " + description);
            }

            object returnValue = null;
            var results = answer.Elements().FirstOrDefault()?.Elements() ?? Enumerable.Empty<XElement>();
            foreach (var result in results)
            {
                var value = CreateObjectInstance(TypeOf(action.RelatedStateVariable(result.Name.LocalName)), result.Value);
                var argument = arguments.FirstOrDefault(a => a.Name == result.Name.LocalName);
                if (argument != null)
                    argument.DataValue = value;
                if (result.Name.LocalName == action.ReturnArgument)
                    returnValue = value;
            }
            return returnValue;
        }

        /// <summary>
        /// Invokes the action on a pool thread; the result goes to invokeHandler, a failure to
        /// errorHandler, each with the tag given.
        /// </summary>
        public void InvokeAsync(string actionName, UPnPArgument[] arguments, object tag, UPnPServiceInvokeHandler invokeHandler, UPnPServiceInvokeErrorHandler errorHandler)
        {
            Task.Run(() =>
            {
                object returnValue;
                try
                {
                    returnValue = InvokeSync(actionName, arguments);
                }
                catch (UPnPInvokeException error)
                {
                    errorHandler?.Invoke(this, actionName, arguments, error, tag);
                    return;
                }
                invokeHandler?.Invoke(this, actionName, arguments, returnValue, tag);
            });
        }

        /// <summary>
        /// Subscribes to the service's events for timeout seconds and renews the subscription
        /// halfway through each period. The outcome goes to OnSubscribe and to callback.
        /// </summary>
        public void Subscribe(int timeout, UPnPEventSubscribeHandler callback)
        {
            Task.Run(() =>
            {
                bool succeeded = SendSubscribe(timeout);
                OnSubscribe?.Invoke(this, succeeded);
                callback?.Invoke(this, succeeded);
            });
        }

        internal void AddAction(UPnPAction action)
        {
            lock (_actions)
                _actions[action.Name] = action;
        }

        internal void AddStateVariable(UPnPStateVariable variable)
        {
            lock (_stateVariables)
                _stateVariables[variable.Name] = variable;
        }

        /// <summary>
        /// Takes the values of an event's property set (&lt;property&gt;&lt;name&gt;value&lt;/name&gt;&lt;/property&gt;).
        /// </summary>
        internal void TakeEvent(XElement propertySet)
        {
            foreach (var value in propertySet.Elements().Where(e => e.Name.LocalName == "property").SelectMany(p => p.Elements()))
            {
                var variable = GetStateVariableObject(value.Name.LocalName);
                if (variable == null)
                {
                    variable = new UPnPStateVariable(value.Name.LocalName, "string");
                    AddStateVariable(variable);
                }
                variable.Value = CreateObjectInstance(TypeOf(variable), value.Value);
            }
        }

        internal static Type TypeOf(UPnPStateVariable variable)
        {
            switch (variable?.DataType)
            {
                case "bin.base64": return typeof(byte[]);
                case "boolean": return typeof(bool);
                case "ui1": return typeof(byte);
                case "ui2": return typeof(ushort);
                case "ui4": return typeof(uint);
                case "i1": return typeof(sbyte);
                case "i2": return typeof(short);
                case "i4":
                case "int": return typeof(int);
                case "r4":
                case "float": return typeof(float);
                case "r8":
                case "number":
                case "fixed.14.4": return typeof(double);
                case "uri": return typeof(Uri);
                default: return typeof(string);
            }
        }

        private static string ToText(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is bool)
                return (bool)value ? "1" : "0";
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static XElement ReadSoapBody(WebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                var body = XDocument.Parse(reader.ReadToEnd()).Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Body");
                if (body == null)
                    throw new FormatException("The device answered with no SOAP body");
                return body;
            }
        }

        private bool SendSubscribe(int timeout)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(EventURL);
                request.Method = "SUBSCRIBE";
                request.Headers.Add("TIMEOUT", "Second-" + timeout);
                string subscriptionId;
                lock (_subscriptionSync)
                    subscriptionId = _subscriptionId;
                if (subscriptionId != null)
                {
                    request.Headers.Add("SID", subscriptionId);
                }
                else
                {
                    request.Headers.Add("CALLBACK", "<" + UPnPEventListener.Register(this, LocalAddressTowards(EventURL)) + ">");
                    request.Headers.Add("NT", "upnp:event");
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    lock (_subscriptionSync)
                    {
                        _subscriptionId = response.Headers["SID"] ?? subscriptionId;
                        _renewalTimer?.Dispose();
                        int renewAfter = Math.Max(1, timeout / 2) * 1000;
                        _renewalTimer = new Timer(state => Subscribe(timeout, null), null, renewAfter, Timeout.Infinite);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                lock (_subscriptionSync)
                    _subscriptionId = null;
                return false;
            }
        }

        /// <summary>
        /// The local address that packets to the device leave from.
        /// </summary>
        private static IPAddress LocalAddressTowards(Uri url)
        {
            var address = Dns.GetHostAddresses(url.Host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(address, url.Port);
                return ((IPEndPoint)socket.LocalEndPoint).Address;
            }
        }
    }

    public sealed class UPnPAction
    {
        private readonly List<string> _inputArguments = new List<string>();
        private readonly Dictionary<string, UPnPStateVariable> _relatedStateVariables = new Dictionary<string, UPnPStateVariable>();

        internal UPnPAction(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal IEnumerable<string> InputArguments => _inputArguments;

        /// <summary>
        /// The output argument marked retval in the description, if any.
        /// </summary>
        internal string ReturnArgument { get; set; }

        internal void AddArgument(string name, bool isInput, UPnPStateVariable relatedStateVariable)
        {
            if (isInput)
                _inputArguments.Add(name);
            _relatedStateVariables[name] = relatedStateVariable;
        }

        internal UPnPStateVariable RelatedStateVariable(string argument)
        {
            UPnPStateVariable variable;
            return _relatedStateVariables.TryGetValue(argument, out variable) ? variable : null;
        }
    }

    public sealed class UPnPStateVariable
    {
        internal UPnPStateVariable(string name, string dataType)
        {
            Name = name;
            DataType = dataType;
        }

        internal string Name { get; }

        internal string DataType { get; }

        internal object Value { get; set; }
    }

    public sealed class UPnPArgument
    {
        public UPnPArgument(string name, object dataValue)
        {
            Name = name;
            DataValue = dataValue;
        }

        public string Name { get; }

        public object DataValue { get; set; }
    }

    public sealed class UPnPInvokeException : Exception
    {
        internal UPnPInvokeException(string methodName, UPnPArgument[] arguments, string message, Exception innerException = null)
            : base(message, innerException)
        {
            MethodName = methodName;
            Arguments = arguments;
        }

        internal string MethodName { get; }

        internal UPnPArgument[] Arguments { get; }
    }
}
