/*
 * Defines the serializable messages that a server uses to control remote monitoring clients, and
 * the client-side processors that carry out each command. RemoteConnectionInfo describes a
 * connected client. The request and result classes carry a command out and its outcome back. Every
 * processor derives from ClientSideProcessor, which does three things: it checks that a target
 * monitor is identified, it casts the execution context to IRemoteMonitorClient, and it hands off
 * to the subclass's ExecuteInternal. Subclasses that need configuration lookups add their own
 * checks in ValidateArguments before deferring to the base targeting check. GridInfo and its
 * processors are kept alongside the ViewInfo-based ones that are marked as replacing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Gardalor.ClientServer.RemoteClientControl
{
    /// <summary>
    /// Identity and description of one connected remote client. Every field is read-only except the
    /// display name, which callers can override after construction.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class RemoteConnectionInfo
    {
        /// <summary>
        /// The OptionalField marks let the binary formatter deserialize data that lacks a field,
        /// leaving that field at its default instead of failing.
        /// </summary>
        [OptionalField]
        private readonly string _ipAddress;
        [OptionalField]
        private readonly string _clientDescription;
        [OptionalField]
        private readonly string _userName;
        [OptionalField]
        private readonly Guid _infoChannelId;
        [OptionalField]
        private readonly Guid _monitorId;
        [OptionalField]
        private readonly Guid _clientId;
        [OptionalField]
        private readonly ClientType _clientType;
        [OptionalField]
        private string _displayName;

        /// <summary>
        /// Monitor-oriented overload, with no client id; the client id and client type default to
        /// Guid.Empty and ClientType.Unknown.
        /// </summary>
        public RemoteConnectionInfo(string ipAddress, string clientDescription, string userName, Guid infoChannelId, Guid monitorId) : this(ipAddress, clientDescription, userName, infoChannelId, monitorId, Guid.Empty, ClientType.Unknown)
        {
        }

        /// <summary>
        /// Identifies a client by id and user name only; the IP address becomes string.Empty and
        /// the type Unknown.
        /// </summary>
        public RemoteConnectionInfo(Guid clientId, string username) : this(string.Empty, clientId, username, ClientType.Unknown)
        {
        }

        /// <summary>
        /// Client-oriented overload; the description becomes string.Empty, and both the info
        /// channel and monitor ids become Guid.Empty.
        /// </summary>
        public RemoteConnectionInfo(string ipAddress, Guid clientId, string userName, ClientType clientType) : this(ipAddress, string.Empty, userName, Guid.Empty, Guid.Empty, clientId, clientType)
        {
        }

        /// <summary>
        /// All public constructors chain here. Json.NET also uses it on deserialization, matching
        /// JSON property names to these parameter names, so renaming a parameter changes which JSON
        /// values are picked up.
        /// </summary>
        [JsonConstructor]
        private RemoteConnectionInfo(string ipAddress, string clientDescription, string userName, Guid infoChannelId, Guid monitorId, Guid clientId, ClientType clientType)
        {
            _ipAddress = ipAddress;
            _clientDescription = clientDescription;
            _userName = userName;
            _infoChannelId = infoChannelId;
            _monitorId = monitorId;
            _clientId = clientId;
            _clientType = clientType;
        }

        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
        }

        public string ClientDescription
        {
            get
            {
                return _clientDescription;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
        }

        public Guid InfoChannelId
        {
            get
            {
                return _infoChannelId;
            }
        }

        public Guid MonitorId
        {
            get
            {
                return _monitorId;
            }
        }

        public Guid ClientId
        {
            get
            {
                return _clientId;
            }
        }

        public ClientType ClientType
        {
            get
            {
                return _clientType;
            }
        }

        public string DisplayName
        {
            get
            {
                // Falls back to the user name until a display name is set, and assigning null
                // restores that fallback.
                return _displayName ?? _userName;
            }
            set
            {
                _displayName = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} - {2}  {3}", IpAddress, ClientId, UserName, ClientDescription);
        }
    }

    /// <summary>
    /// Base for requests sent to a remote client that name the monitor they address. The
    /// constructor is protected, so only subclasses are created.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class RemoteClientCommandRequest : CommandRequest
    {
        private readonly Guid _monitorId;

        public Guid MonitorId
        {
            get
            {
                return _monitorId;
            }
        }

        /// <summary>
        /// Passes Guid.Empty as the base request's Guid argument; only the monitor id is recorded
        /// here.
        /// </summary>
        protected RemoteClientCommandRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid monitorId) : base(serverUrls, Guid.Empty, authInfo)
        {
            _monitorId = monitorId;
        }
    }

    /// <summary>
    /// Request that carries a GridInfo layout to apply to the monitor identified by the inherited
    /// MonitorId.
    /// </summary>
    [Serializable, GardalorSerializable]
    [Obsolete("устарело 07.11.2019, заменено на SetViewInfoRemoteClientCommandRequest")]
    public class SetGridInfoRemoteClientCommandRequest : RemoteClientCommandRequest
    {
        [OptionalField]
        private readonly GridInfo _gridInfo;

        public SetGridInfoRemoteClientCommandRequest(ServerUrls serverUrls, AuthInfo authInfo, GridInfo gridInfo, Guid monitorId) : base(serverUrls, authInfo, monitorId)
        {
            _gridInfo = gridInfo;
        }

        public GridInfo GridInfo
        {
            get
            {
                return _gridInfo;
            }
        }
    }

    /// <summary>
    /// Wraps a RemoteClientCommandResult so the client can send a command's outcome back as an
    /// ordinary CommandRequest. As in the base request, the Guid argument is Guid.Empty.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class RemoteClientCommandResultRequest : CommandRequest
    {
        [OptionalField]
        private readonly RemoteClientCommandResult _remoteClientCommandResult;

        public RemoteClientCommandResult RemoteClientCommandResult
        {
            get
            {
                return _remoteClientCommandResult;
            }
        }

        public RemoteClientCommandResultRequest(RemoteClientCommandResult remoteClientCommandResult, ServerUrls serverUrls, AuthInfo authInfo) : base(serverUrls, Guid.Empty, authInfo)
        {
            _remoteClientCommandResult = remoteClientCommandResult;
        }
    }

    /// <summary>
    /// Outcome of one remote command, matched to its command by RemoteClientCommandId. It holds
    /// either a result object or the exception thrown while executing.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class RemoteClientCommandResult
    {
        [OptionalField]
        private readonly Guid _remoteClientCommandId;
        [OptionalField]
        private readonly System.Exception _executionException;
        [OptionalField]
        private readonly object _resultObject;

        public Guid RemoteClientCommandId
        {
            get
            {
                return _remoteClientCommandId;
            }
        }

        public System.Exception ExecutionException
        {
            get
            {
                return _executionException;
            }
        }

        public object ResultObject
        {
            get
            {
                return _resultObject;
            }
        }

        /// <summary>
        /// Either resultObject or executionException may be null; this constructor does not check
        /// that exactly one is set.
        /// </summary>
        public RemoteClientCommandResult(Guid remoteClientCommandId, object resultObject, System.Exception executionException)
        {
            _executionException = executionException;
            _resultObject = resultObject;
            _remoteClientCommandId = remoteClientCommandId;
        }
    }

    /// <summary>
    /// Grid layout of a monitor: a grid type plus the channel assigned to each cell.
    /// </summary>
    [Serializable, GardalorSerializable, Obsolete("Outdoor 07.11.2019, use ViewInfo")]
    public class GridInfo
    {
        [OptionalField]
        private Gardalor.Config.GridTypes _gridType;

        [OptionalField]
        private readonly GridCellParameters[] _gridCells;

        public Gardalor.Config.GridTypes GridType
        {
            get
            {
                return _gridType;
            }
            set
            {
            }
        }

        /// <summary>
        /// Builds a new list from the stored array on each call, so adding or removing items in the
        /// returned list leaves this GridInfo unchanged.
        /// </summary>
        public List<GridCellParameters> GridCells
        {
            get
            {
                return _gridCells.ToList();
            }
            set
            {
            }
        }

        /// <summary>
        /// A null array is rejected here because GridCells and IsSimilar read the array's members
        /// without checking it.
        /// </summary>
        public GridInfo(Gardalor.Config.GridTypes gridType, GridCellParameters[] gridCells)
        {
            if (gridCells == null)
            {
                throw new ArgumentNullException("gridCells");
            }
            _gridType = gridType;
            _gridCells = gridCells;
        }

        /// <summary>
        /// Parameterless constructor for serializers; it leaves both fields at their defaults.
        /// </summary>
        private GridInfo()
        {
        }

        /// <summary>
        /// Compares two layouts by grid type and by the channel in each cell index, ignoring the
        /// order of cells. For example, this {(0,A),(1,B)} against other {(1,B),(0,A)} gives true.
        /// Against {(0,A),(1,C)} it gives false because the channel differs. Against {(0,A),(2,B)}
        /// it gives false because index 1 is not found.
        /// </summary>
        public bool IsSimilar(GridInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (_gridType != other._gridType)
            {
                return false;
            }
            // Checking the lengths first lets the loop below look only from this side for each
            // cell index.
            if (other._gridCells.Length != _gridCells.Length)
            {
                return false;
            }
            // The inner loop does not stop at the first match, so if the other layout lists a cell
            // index twice, every entry with that index must carry the same channel.
            foreach (var checkParameter in _gridCells)
            {
                var found = false;
                foreach (var otherParameter in other._gridCells)
                {
                    if (otherParameter.CellIndex == checkParameter.CellIndex)
                    {
                        found = true;
                        if (otherParameter.ChannelId != checkParameter.ChannelId)
                        {
                            return false;
                        }
                    }
                }
                // A cell index that has no counterpart in the other layout makes the two layouts
                // dissimilar.
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

namespace Gardalor.ClientServer.RemoteClientControl.Processors
{
    /// <summary>
    /// Switches the client to an automatic view switcher chosen by AutoSwitchViewId; nothing is
    /// sent back.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetAutoSwitchViewProcessor : ClientSideProcessor
    {
        /// <summary>
        /// Excluded from serialization, so an instance rebuilt on the receiving side has no reader
        /// until one is supplied again.
        /// </summary>
        [NonSerialized]
        private Gardalor.Config.ICommonConfigReader _commonConfigReader;
        public Guid AutoSwitchViewId = Guid.Empty;

        public SetAutoSwitchViewProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The checks run in order. An empty id returns false before the reader is touched. A
        /// missing reader throws. The id must then match a SecMapsSwitchers entry, and only when it
        /// does is the base targeting check evaluated.
        /// </summary>
        public override bool ValidateArguments()
        {
            if (AutoSwitchViewId == Guid.Empty)
            {
                return false;
            }
            if (_commonConfigReader == null)
            {
                throw new NotResolvedDependencyException<SetAutoSwitchViewProcessor, Gardalor.Config.ICommonConfigReader>(() => _commonConfigReader);
            }
            return _commonConfigReader.GetCommonConfig().SecMapsSwitchers.Any(map => AutoSwitchViewId == map.Id) && base.ValidateArguments();
        }

        /// <summary>
        /// Returns null because HasResponse is false for this command.
        /// </summary>
        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetAutoSwitchView(AutoSwitchViewId);
            return null;
        }
    }

    /// <summary>
    /// Applies a ViewInfo layout to the client's monitoring view. It adds no argument checks beyond
    /// the base targeting rules.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetViewInfoProcessor : ClientSideProcessor
    {
        [OptionalField]
        private readonly ViewInfo _viewInfo;

        public SetViewInfoProcessor(ViewInfo viewInfo)
        {
            _viewInfo = viewInfo;
        }

        public ViewInfo ViewInfo
        {
            get
            {
                return _viewInfo;
            }
        }

        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The ViewInfo is passed on exactly as it was received; this processor does not check it
        /// for null.
        /// </summary>
        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetMonitoringViewInfo(this.ViewInfo);
            return null;
        }
    }
}

namespace Gardalor.ClientServer.RemoteClientControl.Processors
{
    /// <summary>
    /// Clears the client's monitoring grid. Only the base targeting check applies.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class ClearGridProcessor : ClientSideProcessor
    {
        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.ClearMonitoringGrid();
            return null;
        }
    }

    /// <summary>
    /// Common base for commands executed by a remote monitoring client. A command can target a
    /// monitor in two ways: directly by MonitorId, or by a host name or client login combined with
    /// a monitor number.
    /// </summary>
    [Serializable, GardalorSerializable]
    public abstract class ClientSideProcessor : CommandProcessorBase, IClientProcessor
    {
        /// <summary>
        /// Set only by subclasses through the protected setter. The message processors turn it on
        /// in their constructors.
        /// </summary>
        [OptionalField]
        private bool _disableDeliveryNotification;

        [Obsolete("Use HostName.")]
        public string ClientIp;
        public string Hostname;
        public string ClientLogin;
        /// <summary>
        /// -1 means that no monitor number has been given, and ValidateArguments treats it that
        /// way.
        /// </summary>
        public int Monitor = -1;

        [NonSerialized]
        private const bool _executeOnTargetServer = false;
        private Guid _monitorId;

        public abstract bool HasResponse
        {
            get;
        }

        protected abstract object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext);

        public bool DisableDeliveryNotification
        {
            get
            {
                return _disableDeliveryNotification;
            }
            protected set
            {
                _disableDeliveryNotification = value;
            }
        }

        public int TargetMonitor
        {
            get
            {
                return Monitor;
            }
        }

        public Guid MonitorId
        {
            get
            {
                return _monitorId;
            }
            set
            {
                _monitorId = value;
            }
        }

        /// <summary>
        /// A non-empty MonitorId is enough on its own. Otherwise a host name or client login must
        /// come with a monitor number. For example, an empty MonitorId with Hostname "pc1" and
        /// Monitor 0 passes, while the same values with Monitor -1 fail. ClientIp is never
        /// consulted.
        /// </summary>
        public override bool ValidateArguments()
        {
            if (Guid.Empty != MonitorId)
            {
                return true;
            }
            // The host name and login branches accept the same monitor rule; either identifier
            // alone is enough.
            if (!string.IsNullOrEmpty(Hostname) && Monitor != -1)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(ClientLogin) && Monitor != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point used through CommandProcessorBase. The context arrives as an ILoggerProvider
        /// and must also implement IRemoteMonitorClient, or a GardalorException is thrown before
        /// any subclass code runs.
        /// </summary>
        public override object Execute(ILoggerProvider executionContext)
        {
            var remoteMonitorClient = executionContext as IRemoteMonitorClient;
            if (remoteMonitorClient == null)
            {
                throw new GardalorException("Invalid format of the context of the execution of the client command.");
            }
            return ExecuteInternal(remoteMonitorClient);
        }

        /// <summary>
        /// Reports false for every client-side processor, since these commands run on the client
        /// and not on the target server.
        /// </summary>
        public override bool ExecuteOnTargetServer
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The IClientProcessor members are implemented explicitly, so they are reached only
        /// through that interface. Every processor requires authentication, has priority 0 and runs
        /// in the foreground.
        /// </summary>
        bool IClientProcessor.RequiresAuth => true;
        /// <summary>
        /// Type.GUID is per class, so every instance of the same processor type reports the same
        /// Id.
        /// </summary>
        Guid IClientProcessor.Id => GetType().GUID;
        int IClientProcessor.Priority => 0;
        bool IClientProcessor.IsBackground => false;
        /// <summary>
        /// The interface path already has a typed context, so it skips the cast and the check done
        /// in Execute.
        /// </summary>
        object IClientProcessor.Execute(IRemoteMonitorClient clientProcessorExecContext)
        {
            return ExecuteInternal(clientProcessorExecContext);
        }
    }

    /// <summary>
    /// Asks the client for its available grids and returns them as the response.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class GetAvailableGridsProcessor : ClientSideProcessor
    {
        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            return clientProcessorExecContext.GetAvailableGrids();
        }
    }

    /// <summary>
    /// Returns the client's current monitoring ViewInfo, even though the class name refers to grid
    /// info.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class GetGridInfoProcessor : ClientSideProcessor
    {
        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            return clientProcessorExecContext.GetMonitoringViewInfo();
        }
    }

    /// <summary>
    /// Returns the client monitor's information as the response.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class GetMonitorInfoProcessor : ClientSideProcessor
    {
        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            return clientProcessorExecContext.GetClientMonitorInfo();
        }
    }

    /// <summary>
    /// Removes the viewer from one grid cell of the client's monitor.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class RemoveViewerInCellProcessor : ClientSideProcessor
    {
        /// <summary>
        /// The default of -1 makes validation fail until a cell is set; 0 is the first valid cell.
        /// </summary>
        public int Cell = -1;

        /// <summary>
        /// The cell check comes first, so the base targeting check is skipped when the cell is
        /// negative.
        /// </summary>
        public override bool ValidateArguments()
        {
            return Cell >= 0 && base.ValidateArguments();
        }

        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.RemoveViewer(Cell);
            return null;
        }
    }

    /// <summary>
    /// Applies a GridInfo layout to the client's monitoring grid; the response carries nothing.
    /// </summary>
    [Serializable, GardalorSerializable, Obsolete("Outdoor from 07.11.2019, replaced with SetViewInFoProcessor")]
    public class SetGridInfoProcessor : ClientSideProcessor
    {
        [OptionalField]
        private readonly GridInfo _gridInfo;

        public SetGridInfoProcessor(GridInfo gridInfo)
        {
            _gridInfo = gridInfo;
        }

        public GridInfo GridInfo
        {
            get
            {
                return _gridInfo;
            }
        }

        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetMonitoringGridInfo(this.GridInfo);
            return null;
        }
    }

    /// <summary>
    /// Sets the client's grid type from a text description in Cells.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetGridProcessor : ClientSideProcessor
    {
        public string Cells;

        /// <summary>
        /// Only checks that Cells is non-empty. The text is turned into a grid type later, in
        /// ExecuteInternal, by GridTypesHelper.
        /// </summary>
        public override bool ValidateArguments()
        {
            if (string.IsNullOrEmpty(Cells))
            {
                return false;
            }
            return base.ValidateArguments();
        }

        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null even though HasResponse is true, so the response carries no value.
        /// </summary>
        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            var gridType = Gardalor.Config.GridTypesHelper.GetGridTypeFromString(Cells);
            clientProcessorExecContext.SetGrid(gridType);
            return null;
        }
    }

    /// <summary>
    /// Sets the grid type directly from a GridTypes value, with no text to convert.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetGridTypeCommandProcessor : ClientSideProcessor
    {
        public Gardalor.Config.GridTypes GridType
        {
            get;
            set;
        }

        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetGrid(GridType);
            return null;
        }
    }

    /// <summary>
    /// Turns guardian mode on or off for one channel on the client.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetGuardianModeProcessor : ClientSideProcessor
    {
        [NonSerialized]
        private readonly Gardalor.Config.IChannelsConfigReader _channelsConfigReader;

        public Guid ChannelId = Guid.Empty;
        public bool? IsGuardianModeEnabled;

        public SetGuardianModeProcessor(Gardalor.Config.IChannelsConfigReader channelsConfigReader)
        {
            _channelsConfigReader = channelsConfigReader;
        }

        /// <summary>
        /// Both arguments must be given: a value for IsGuardianModeEnabled and a non-empty channel.
        /// The channel must also exist in configuration and not be disabled before the base
        /// targeting check runs.
        /// </summary>
        public override bool ValidateArguments()
        {
            if (!IsGuardianModeEnabled.HasValue || ChannelId == Guid.Empty)
            {
                return false;
            }
            if (_channelsConfigReader == null)
            {
                throw new NotResolvedDependencyException<SetGuardianModeProcessor, Gardalor.Config.IChannelsConfigReader>(() => _channelsConfigReader);
            }
            // A missing or disabled channel causes a plain false rather than an exception.
            var channelConfig = _channelsConfigReader.FindChannelConfig(ChannelId);
            if (channelConfig == null || channelConfig.ChDef.IsDisabled)
            {
                return false;
            }
            return base.ValidateArguments();
        }

        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            // Once validation has passed, the nullable flag has a value, so the default of false
            // from GetValueOrDefault is not what gets used.
            clientProcessorExecContext.SetGuardianMode(ChannelId, IsGuardianModeEnabled.GetValueOrDefault());
            return null;
        }
    }

    /// <summary>
    /// Shows a text message on the client's monitor. The message is passed through without checks,
    /// so null or empty text reaches the client as it is.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetMessageOnMonitorProcessor : ClientSideProcessor
    {
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Delivery notification is turned off for this command.
        /// </summary>
        public SetMessageOnMonitorProcessor()
        {
            DisableDeliveryNotification = true;
        }

        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetMessageOnMonitor(Message);
            return null;
        }
    }

    /// <summary>
    /// Sends a mouse position and the left and right button states to the client. The class is
    /// internal, so only this assembly can create it.
    /// </summary>
    [Serializable, GardalorSerializable]
    internal class SetMouseCommandProcessor : ClientSideProcessor
    {
        public int Y
        {
            get;
            set;
        }

        public int X
        {
            get;
            set;
        }

        public bool IsLeftButtonPressed
        {
            get;
            set;
        }

        public bool IsRightButtonPressed
        {
            get;
            set;
        }

        public SetMouseCommandProcessor()
        {
            DisableDeliveryNotification = true;
        }

        public override bool HasResponse
        {
            get
            {
                return true;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetMouse(X, Y, IsLeftButtonPressed, IsRightButtonPressed);
            return null;
        }
    }

    /// <summary>
    /// Switches the client's local view to the profile whose id matches an entry in the common
    /// config's SecMaps.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class SetProfileProcessor : ClientSideProcessor
    {
        [NonSerialized]
        private Gardalor.Config.ICommonConfigReader _commonConfigReader;

        public Guid ProfileId = Guid.Empty;

        public SetProfileProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public override bool ValidateArguments()
        {
            if (ProfileId == Guid.Empty)
            {
                return false;
            }
            if (_commonConfigReader == null)
            {
                throw new NotResolvedDependencyException<SetProfileProcessor, Gardalor.Config.ICommonConfigReader>(() => _commonConfigReader);
            }
            // The base targeting check runs only when ProfileId matches a SecMaps entry, through
            // && short-circuiting.
            return _commonConfigReader.GetCommonConfig().SecMaps.Any(map => ProfileId == map.Id) && base.ValidateArguments();
        }

        public override bool HasResponse
        {
            get
            {
                return false;
            }
        }

        protected override object ExecuteInternal(IRemoteMonitorClient clientProcessorExecContext)
        {
            clientProcessorExecContext.SetLocalView(ProfileId);
            return null;
        }

        /// <summary>
        /// Restores the config reader that serialization does not carry. It rejects null, so the
        /// null check in ValidateArguments does not throw after a successful call.
        /// </summary>
        internal void InjectDependencies(Gardalor.Config.ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
            {
                throw new ArgumentNullException("commonConfigReader");
            }
            _commonConfigReader = commonConfigReader;
        }
    }
}
