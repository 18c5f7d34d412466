/*
 * Request to the watchdog service that carries an action and an optional port name. It always uses
 * Guid.Empty as the channel id, and both values are read-only after construction.
 */
using System;
using Gardalor.ClientServer.Watchdog;

namespace Gardalor.ClientServer.Watchdog
{
    [Serializable]
    [GardalorSerializable]
    public class WatchdogRequest : SingleObjectRequest
    {
        private readonly WatchdogRequestAction _requestAction;
        private readonly string _portName;

        public WatchdogRequestAction RequestAction
        {
            get { return _requestAction; }
        }

        public string PortName
        {
            get { return _portName; }
        }

        /// <summary>
        /// Delegates to the full constructor with string.Empty as the port name.
        /// </summary>
        public WatchdogRequest(ServerUrls serverUrls,
            AuthInfo authInfo,
            WatchdogRequestAction requestAction) : this(serverUrls, authInfo, string.Empty, requestAction)
        { }

        public WatchdogRequest(ServerUrls serverUrls,
            AuthInfo authInfo,
            string portName,
            WatchdogRequestAction requestAction)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _requestAction = requestAction;
            _portName = portName;
        }
    }
}
