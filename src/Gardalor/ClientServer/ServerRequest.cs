using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Frames.Sound;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Serialization;

#pragma warning disable 0169

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public abstract class ServerRequest : IServerRequestInfo
    {
        /// <summary>
        /// Every new request gets a fresh id. SetId replaces it when a request must reuse another
        /// request's id.
        /// </summary>
        private Guid id = Guid.NewGuid();
        
        /// <summary>
        /// ServerUrl сервера - получателя запроса
        /// </summary>
        private string serverUrl;

        private ServerUrls _serverUrls;

        private Guid channelId = Guid.Empty;
        
        private string login;
        private string password;
        
        [OptionalField]
        private AuthInfo _authInfo;
        [OptionalField]
        private bool isProxy;
        [OptionalField]
        private Guid userSessionId;
        [OptionalField]
        private string proxyRedirectUrl;
        [OptionalField]
        private ServerUrls _proxyRedirectUrls;
        [OptionalField]
        private Guid proxyServerId;

        [OptionalField]
        private int _timeoutMs;

        [OptionalField]
        private int _lifetime;
                        
        public Guid Id
        {
            get { return id; }
        }

        /// <summary>
        /// Устарело, используйте поле ServerUrls
        /// </summary>
        [Obsolete("Use ServerUrls field")]
        public string ServerUrl
        {
            get
            {
                if (_serverUrls == null)
                    return null;
                return _serverUrls.LocalUrl;
            }
            set
            {
                // Replaces the whole ServerUrls with one built from a single string, discarding
                // any other addresses it held.
                _serverUrls = new ServerUrls(value);
            }
        }

        public ServerUrls ServerUrls
        {
            get {
                return _serverUrls;
            }
            set {
                _serverUrls = value;
            }
        }
        
        public Guid ChannelId
        {
            get { return channelId; }
        }
        
        /// <summary>
        /// Устарело, используйте поле AuthInfo
        /// </summary>
        [Obsolete("Use AuthInfo field")]
        public string Login
        {
            // Throws a NullReferenceException while AuthInfo is null. After deserialization it has
            // been filled from the legacy fields.
            get { return AuthInfo.UserName; }
        }
        
        /// <summary>
        /// Устарело, используйте поле AuthInfo
        /// </summary>
        [Obsolete("Use AuthInfo field")]
        public string PassHash
        {
            get { return AuthInfo.Password; }
        }

        public AuthInfo AuthInfo
        {
            get { return _authInfo; }
            set { _authInfo = value; }
        }

        public bool IsProxy
        {
            get { return isProxy; }
            set { isProxy = value; }
        }

        public Guid UserSessionId {
            get { return userSessionId; }
            set { userSessionId = value; }
        }

        public ServerUrls ProxyRedirectUrls
        {
            get { return _proxyRedirectUrls; }
            set { _proxyRedirectUrls = value; }
        }

        public Guid ProxyServerId
        {
            get { return proxyServerId; }
            set { proxyServerId = value; }
        }

        /// <summary>
        /// Тайм-аут ожидания ответа на запрос в мс
        /// </summary>
        public int TimeoutMs
        {
            get
            {
                // Zero, any negative value and a missing optional field all read as 60000 ms. A
                // sender can therefore never ask for an unlimited or zero timeout through this
                // property.
                if (_timeoutMs <= 0)
                    return 60000;
                return _timeoutMs;
            }
            set { _timeoutMs = value; }
        }

        /// <summary>
        /// Время жизни запроса (сек)
        /// </summary>
        public int Lifetime
        {
            get { return _lifetime; }
            set { _lifetime = value; }
        }

        bool IServerRequestInfo.IsActive
        {
            get { return IsProxy; }
        }

        Guid IServerRequestInfo.SessionId2
        {
            get { return UserSessionId; }
        }

        Guid IServerRequestInfo.ClientId2
        {
            get { return ProxyServerId; }
        }

        AuthInfo IServerRequestInfo.Credentials
        {
            get { return AuthInfo; }
        }

        public ServerRequest(
			ServerUrls serverUrls,
			Guid channelId,
			AuthInfo authInfo)
		{
            _authInfo = authInfo;
            // The legacy login and password fields are still written so older readers that expect
            // them can deserialize the request. This line dereferences authInfo, so the
            // constructor requires a non-null AuthInfo.
            login = authInfo.UserName;  // для обратной совместимости
            password = authInfo.Password;  // для обратной совместимости

            _serverUrls = serverUrls;
            // A null serverUrls leaves the legacy serverUrl null. OnDeserialized on the receiving
            // side then builds ServerUrls from that null string.
            if (serverUrls != null)
                serverUrl = serverUrls.LocalUrl; // для обратной совместимости
            
		    this.channelId = channelId;
		}

        /// <summary>
        /// Изменить Id запроса
        /// </summary>
        /// <param name="id"></param>
        public void SetId(Guid id)
        {
            this.id = id;
        }

        /// <summary>
        /// Устанавливает ServerUrls запроса (используется для нестандартных случаев, таких как специальные подключения
        /// к облачному серверу)
        /// </summary>
        /// <param name="newServerUrls"></param>
        public void SetServerUrls(ServerUrls newServerUrls)
        {
            // Only ServerUrls is replaced. The legacy serverUrl field keeps the value captured in
            // the constructor.
            _serverUrls = newServerUrls;
        }

        /// <summary>
        /// Runs after every field is filled, so it can rebuild the newer fields from the legacy
        /// ones when the sender only wrote login, password and serverUrl. Without it, AuthInfo and
        /// ServerUrls would stay null and the obsolete Login and PassHash getters would throw.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Если запрос подсунули (например в TCP) - то заполним authInfo
            if (_authInfo == null)
                _authInfo = AuthInfo.CreateFromStrings(login, password);

            // Proxy redirect URLs are rebuilt only on the same path that rebuilds ServerUrls. A
            // payload that carries ServerUrls but only the legacy proxyRedirectUrl keeps
            // ProxyRedirectUrls null.
            if (_serverUrls == null)
            {
                _serverUrls = new ServerUrls(serverUrl);

                // An empty or null legacy redirect URL leaves ProxyRedirectUrls null rather than
                // producing an empty ServerUrls.
                if (_proxyRedirectUrls == null && !string.IsNullOrEmpty(proxyRedirectUrl))
                    _proxyRedirectUrls = new ServerUrls(proxyRedirectUrl);
            }
        }
    }
    
    /// <summary>
    /// Запрос в котором от клиента идет команда серверу, сервер что-то делает, отвечая при этом одной командой (BinaryResponse)
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CommandRequest : ServerRequest
    {
        public CommandRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo) : base(serverUrls, channelId, authInfo)
        {
        }
    }

    /// <summary>
    /// Запрос в котором от клиента идет запрос серверу на получение одного объекта (Image, например), сервер отвечает запрошенным объектом 
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SingleObjectRequest : ServerRequest
    {
        /// <summary>
        /// Запрос в котором от клиента идет запрос серверу на получение одного объекта (Image, например), сервер отвечает запрошенным объектом
        /// </summary>
        /// <param name="serverUrls"></param>
        /// <param name="channelId"></param>
        /// <param name="authInfo"></param>
        public SingleObjectRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
        }
    }

    /// <summary>
    /// Запрос в котором от клиента идет запрос серверу на получение серии объектов (кадров, например),
    /// при этом (пока не получен ответ на запрос MultipleObjects.EndOfData) время и ресурсы работы
    /// клиента и сервера по ответу на запрос не ограничены.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class MultipleObjectsRequest : ServerRequest
    {
        /// <summary>
        /// Запрос в котором от клиента идет запрос серверу на получение серии объектов (кадров, например),
        /// при этом (пока не получен ответ на запрос MultipleObjects.EndOfData) время и ресурсы работы
        /// клиента и сервера по ответу на запрос не ограничены.
        /// </summary>
        /// <param name="serverUrls"></param>
        /// <param name="channelId"></param>
        /// <param name="authInfo"></param>
        public MultipleObjectsRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class TestRequest : MultipleObjectsRequest
    {
        public int chunkSize;
        public int chunksCount;
        public int delay;

        public TestRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class TestCommand : CommandRequest
    {
        public TestCommand(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
    
     [Serializable]
    [GardalorSerializable]
    public class ServerConfigurationInfoRequest : SingleObjectRequest
    {
        /// <summary>
        /// Uses empty credentials because this request is sent without a user login. The same
        /// pattern is used by ServerIsAvailableRequest, ServerInfoRequest, C2VRequest and
        /// UnblockServerRequest.
        /// </summary>
        public ServerConfigurationInfoRequest(ServerUrls serverUrls)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", ""))
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class ServerIsAvailableRequest : SingleObjectRequest
    {
        public ServerIsAvailableRequest(ServerUrls serverUrls)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", ""))
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class ServerSettingsRequest : SingleObjectRequest
    {
        public ServerSettingsRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class DrivesInfoRequest : SingleObjectRequest
    {
        public DrivesInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class ChannelStatisticsRequest : SingleObjectRequest
    {
        /// <summary>
        /// Takes the credentials from the user object, so user must not be null.
        /// </summary>
        public ChannelStatisticsRequest(ServerUrls serverUrls, Guid channelId, Gardalor.Config.User user)
            : base(serverUrls, channelId, user.GetAuthInfo())
        {
        }
    }
    
     [Serializable]
    [GardalorSerializable]
    public class ServerInfoRequest : SingleObjectRequest
    {
        public ServerInfoRequest(ServerUrls serverUrls)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", ""))
        {
        }
    }
    
     /// <summary>
    /// Запрос на проверку может ли сервер отвечать на конфигурационные запросы
    /// Если да - то вернет 1 (иначе соединение разорвется)
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CheckCanConfigureCommand : CommandRequest
    {
        public CheckCanConfigureCommand(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }

    /// <summary>
    /// Запрос информации про сервер в json формате, достаточной для наблюдения за ним в Prometheus.
    /// Этого не подразумевалось, но потом поняли, что может потребоваться...
    /// Информация про сам сервер, в которой не упоминается виртуальная конфигурация (например, список каналов), которая видна
    /// в IIS. Информация, которая может потребоваться для простого наблюдения за настройками сервера.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CommonMonitoringServerInfoJsonRequest : SingleObjectRequest
    {
        public CommonMonitoringServerInfoJsonRequest( ServerUrls serverUrls )
            : base( serverUrls, Guid.Empty, AuthInfo.CreateFromStrings( "", "" ) )
        {
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ReplicationInfoRequest : SingleObjectRequest
    {
        private bool? enableManualReplication;

        public bool? EnableManualReplication
        {
            get { return enableManualReplication;}
            set { enableManualReplication = value; }
        }

        /// <summary>
        /// A null value for enableManualReplication is passed through unchanged. The meaning of
        /// null is decided by the receiver.
        /// </summary>
        public ReplicationInfoRequest(ServerUrls serverUrls, bool? enableManualReplication, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.enableManualReplication = enableManualReplication;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class C2VRequest : SingleObjectRequest
    {
        /// <summary>
        /// В случае стримера хотим обратиться к серверу напрямую не по каналу, а по ключу
        /// </summary>
        [OptionalField]
        private ulong? _keyId;

        /// <summary>
        /// Without a key id the request is addressed in the ordinary way. A key id is given only
        /// for the direct access case described on _keyId.
        /// </summary>
        public C2VRequest(ServerUrls serverUrls) : this(serverUrls, null)
        {
        }

        public C2VRequest(ServerUrls serverUrls, ulong? keyId)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", ""))
        {
            _keyId = keyId;
        }

        public ulong? KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class InfoChannelRequest : MultipleObjectsRequest
    {
        [OptionalField]
        public bool ExternalClient;
        
        /// <summary>
        /// Defaults to an internal client. Old payloads without the field read as false.
        /// </summary>
        public InfoChannelRequest(ServerUrls serverUrls, AuthInfo authInfo, bool externalClient = false)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            ExternalClient = externalClient;
        }
    }
    
    /// <summary>
    /// Запрос используется в случае, если связь со стримером по каклим-либо причинам невозможна и запрос идет через сервер
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [GardalorSerialization]
    public class ProxyRequest : MultipleObjectsRequest
    {
        public Guid RequesterId;

        [OptionalField]
        private StreamTypes? _streamType;

        /// <summary>
        /// The older boolean is derived from the stream type so receivers that read only
        /// IsAlternativeStream still get an answer. For example, StreamTypes.Alternative gives true, and
        /// Main gives false.
        /// </summary>
        public ProxyRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo, bool isVideo, StreamTypes streamType, Guid requesterId)
            : this(serverUrls, channelId, authInfo, isVideo, streamType != StreamTypes.Main, requesterId)
        {
            _streamType = streamType;
        }

        public bool IsVideo = true;

        /// <summary>
        /// Устарело, используйте StreamType
        /// </summary>
        [Obsolete("Устарело, используйте StreamType")]
        public bool IsAlternativeStream = true;

        /// <summary>
        /// Requests built with this constructor leave _streamType null, so StreamType falls back to
        /// the boolean.
        /// </summary>
        public ProxyRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo, bool isVideo, bool isAlternativeStream, Guid requesterId)
            : base(serverUrls, channelId, authInfo)
        {
            IsVideo = isVideo;
            IsAlternativeStream = isAlternativeStream;
            RequesterId = requesterId;
        }

        public StreamTypes StreamType
        {
            get
            {
                // An explicitly stored stream type wins. Otherwise the legacy flag maps true to
                // First and false to Main, so any stream other than Main and First cannot be
                // recovered from the flag alone.
                if (_streamType != null)
                    return _streamType.Value;

                return IsAlternativeStream ? StreamTypes.Alternative : StreamTypes.Main;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ProxyContiniousInputSoundRequest : SingleObjectRequest
    {
        /// <summary>
        /// A new session id is generated per request, including when an old payload without this
        /// field is deserialized.
        /// </summary>
        [OptionalField] private readonly Guid _outputSoundSessionId = Guid.NewGuid();

        private byte[] frameData;
        private RawSoundFrame frame;

        /// <summary>
        /// Идентификатор сессии вывода звука. Сервер не попытается подключиться к звуку, если сессия вывода звука на сервере инициирует подключение к тому же устройству звука
        /// </summary>
        public Guid OutputSoundSessionId
        {
            get { return _outputSoundSessionId; }
        }

        public RawSoundFrame Frame
        {
            get
            {
                // Each read attaches a fresh copy of the saved bytes. Every caller therefore gets
                // its own buffer and cannot change the stored frameData.
                if (frame != null)
                    frame.UndecodedRefData = ((byte[])frameData.Clone()).ToIReferencedBytes();
                return frame;
            }
            set
            {
                frame = value;
                // Snapshots the frame's data into a plain byte array so it survives serialization.
                // This requires a non-null frame whose UndecodedRefData is a
                // ReusableReferencedBytes, otherwise the setter throws.
                frameData = ((ReusableReferencedBytes) frame.UndecodedRefData).ToByteArray();
            }
        }

        public ProxyContiniousInputSoundRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
        }
    }
    
    /// <summary>
    /// Запрос на дополнительную передачу по однонаправленному потоку потока кадров для того запроса
    /// с которого (с объекта MultipleObjects) был запущен данный поток
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ProxyDeviceArchiveFramesRequest : MultipleObjectsRequest
    {
        public bool IsLoadSound;
        public bool IsAlternativeStream;
        public DateTime StartTime;
        public bool? Forward;
        public double Speed;

        /// <summary>
        /// Режим поиска кадров в дисковом архиве начиная с указанного момента времени.
        /// Начиная с версии сервера 4.5.18.8635 учитывается в запросе, переданном по прокси.
        /// </summary>
        [OptionalField]
        public DvrSearchMode DvrSearchMode;

        /// <summary>
        /// Defaults give the closest regular frame search, video without sound and the main stream.
        /// Forward may be null.
        /// </summary>
        public ProxyDeviceArchiveFramesRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo,
            DateTime startTime, bool? forward, double speed, DvrSearchMode dvrSearchMode = DvrSearchMode.TheClosestRegular,
            bool isLoadSound = false, bool isAlternativeStream = false)
            : base(serverUrls, channelId, authInfo)
        {
            IsLoadSound = isLoadSound;
            IsAlternativeStream = isAlternativeStream;
            StartTime = startTime;
            Forward = forward;
            Speed = speed;
            DvrSearchMode = dvrSearchMode;
        }
    }
    
    /// <summary>
    /// Запрос на получение фрагментов, попадающих в указанный UTC-интервал времени.
    /// Каждый фрагмент имеет непустое (не равное DateTimeConsts.EmptyDate) значение свойства Time,
    /// определяемое временем конца фрагмента.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ProxyDeviceArchiveFragmentsRequest : MultipleObjectsRequest
    {
        public bool IsAlternativeStream;

        public DateTime StartTime;
        public DateTime EndTime;

        /// <summary>
        /// StartTime and EndTime are UTC bounds of the requested interval, as stated in the class
        /// summary.
        /// </summary>
        public ProxyDeviceArchiveFragmentsRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo,
            DateTime startTime, DateTime endTime, bool isAlternativeStream = false)
            : base(serverUrls, channelId, authInfo)
        {
            IsAlternativeStream = isAlternativeStream;
            StartTime = startTime;
            EndTime = endTime;
        }
    }
    
    /// <summary>
    /// Запрос на переподписку на события для данного клиента
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SubscribeEventsRequest : CommandRequest
    {
        [OptionalField]
        private Guid _infoChannelId;
        
        [Obsolete("Устарело с 26.08.2015, используй ChannelEventSubscribers")]
        [OptionalField]
        private readonly SelectedItemsStrict<Guid> _subscribedCameras;
        
        [OptionalField]
        private SerializableList<ChannelEventSubscription> _channelEventSubscriptions;
        
        [OptionalField]
        private readonly SelectedItems<Guid> _subscribedSystemEvents;
        
        [OptionalField]
        private Guid _lastSentRequestId;
        
        public Guid InfoChannelId
        {
            get { return _infoChannelId; }
        }

        public ReadOnlyCollection<ChannelEventSubscription> ChannelEventSubscriptions
        {
            // Wraps the live list without copying it, and throws if the list is null. The
            // constructor and OnDeserializedMethod guarantee it is not null.
            get { return new ReadOnlyCollection<ChannelEventSubscription>(_channelEventSubscriptions); }
        }

        public SelectedItems<Guid> SubscribedSystemEvents
        {
            get { return _subscribedSystemEvents; }
        }

        public Guid LastSentRequestId
        {
            get { return _lastSentRequestId; }
        }
        
        public SubscribeEventsRequest(ServerUrls serverUrls, Guid infoChannelId, List<ChannelEventSubscription> channelEventSubscriptions, SelectedItems<Guid> subscribedSystemEvents, Guid lastSentRequestId, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            // Both collections are required. Null subscription or system-event lists are rejected
            // before any field is set.
            if (channelEventSubscriptions == null)
                throw new ArgumentNullException("channelEventSubscriptions");
            if (subscribedSystemEvents == null)
                throw new ArgumentNullException("subscribedSystemEvents");
            _infoChannelId = infoChannelId;
            // Copies the caller's list, so later changes to that list do not alter this request.
            _channelEventSubscriptions = new SerializableList<ChannelEventSubscription>(channelEventSubscriptions);
            _subscribedSystemEvents = subscribedSystemEvents;
            _lastSentRequestId = lastSentRequestId;

#pragma warning disable 618
            // Also fills the obsolete camera list from the subscriptions' channel ids, so a
            // receiver that only reads that field still sees the channels.
            _subscribedCameras = SelectedItemsStrict<Guid>.CreateStrictSelective(channelEventSubscriptions.Select(ch => ch.ChannelId));
#pragma warning restore 618
        }
        
        /// <summary>
        /// Reverses the 16 raw bytes of both ids as Guid.ToByteArray lays them out, which is not
        /// the same as reversing the text form. Calling it twice restores the original values.
        /// </summary>
        public void ReverseInfoChannelIdAndLastSentRequestId()
        {
            _infoChannelId = new Guid(Enumerable.Reverse(_infoChannelId.ToByteArray()).ToArray());
            _lastSentRequestId = new Guid(Enumerable.Reverse(_lastSentRequestId.ToByteArray()).ToArray());
        }

        [OnDeserialized]
#pragma warning disable 0169
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
#pragma warning restore 0169
        {
            // Runs only when the sender did not write the newer subscription list. Each camera
            // from the obsolete list then becomes a subscription to all event types. With neither
            // list present the result is an empty list, never null.
            if (_channelEventSubscriptions == null)
            {
                _channelEventSubscriptions = new SerializableList<ChannelEventSubscription>();
#pragma warning disable 618
                if (_subscribedCameras != null)
                {
                    var subscriptions = _subscribedCameras.Items.Select(guid => new ChannelEventSubscription(guid, ChannelEventTypes.All));
                    _channelEventSubscriptions.AddRange(subscriptions);
                }
#pragma warning restore 618
            }
        }
    }
    
     [Serializable]
     [GardalorSerializable]
    public class ClosingQueryRequest : CommandRequest
    {
        private Guid requestId;

        [OptionalField]
        private bool _useBlockingMode;

        public Guid RequestId
        {
            get { return requestId; }
        }

        public bool UseBlockingMode
        {
            get { return _useBlockingMode; }
            set { _useBlockingMode = value; }
        }

        /// <summary>
        /// RequestId names the earlier request to close. It is separate from this request's own Id.
        /// </summary>
        public ClosingQueryRequest(ServerUrls serverUrls, Guid requestId, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.requestId = requestId;
        }
    }
    
    /// <summary>
    /// Сохраняет конфигурацию моста
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ApplyServerSettingsRequest : CommandRequest
    {
        private ServerSettings serverSettings;
        [OptionalField]
        public readonly int ServerSettingsSchemaVersion = SchemaVersionExtensions.GetSchemaVersion(typeof(ServerSettings));


        public ServerSettings ServerSettings
        {
            get { return serverSettings; }
            set { serverSettings = value; }
        }

        public ApplyServerSettingsRequest(ServerUrls serverUrls, ServerSettings settings, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            serverSettings = settings;
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class MultipleCommandsRequest : CommandRequest
    {
        public readonly GenerateEventCommand[] MultipleCommands;

        /// <summary>
        /// The array is stored as given, without being copied or checked for null.
        /// </summary>
        public MultipleCommandsRequest(ServerUrls serverUrls, GenerateEventCommand[] multipleCommands, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.MultipleCommands = multipleCommands;
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class NvrCommandsRequest : CommandRequest
    {
        [OptionalField]
        private CommandType commandType;

        [OptionalField]
        private byte[] bytes;

        public CommandType CommandType1
        {
            get { return commandType; }
            set { commandType = value; }
        }

        public byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        public NvrCommandsRequest(ServerUrls serverUrls, AuthInfo authInfo, CommandType commandType, byte[] bytes)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		    this.commandType = commandType;
		    this.bytes = bytes;
		}

        /// <summary>
        /// Used for commands with no payload. Bytes stays null.
        /// </summary>
        public NvrCommandsRequest(ServerUrls serverUrls, AuthInfo authInfo, CommandType commandType)
            : this(serverUrls, authInfo, commandType, null)
        {
            
        }
        
        [Serializable]
        [GardalorSerializable]
        public enum CommandType
        {
            /// <summary>
            /// Перезапустить сервис сервера
            /// </summary>
            RebootService = 1,
            
            /// <summary>
            /// Перезапустить машину, где запущен сервер
            /// </summary>
            RebootComputer = 2,
            
            /// <summary>
            /// Установить новую версию лицензии.
            /// </summary>
            InstallLicence = 3,
            
            /// <summary>
            /// Выключить машину, где запущен сервер
            /// </summary>
            ShutdownComputer = 4,
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class InstallSoftKeyRequest : CommandRequest
    {
        [OptionalField]
        private byte[] bytes;

        public byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        public InstallSoftKeyRequest(ServerUrls serverUrls, AuthInfo authInfo, byte[] bytes)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.bytes = bytes;
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class UnblockServerRequest : CommandRequest
    {
        public UnblockServerRequest(ServerUrls serverUrls)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", ""))
        {
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class UnifiedLogEventsRequest : MultipleObjectsRequest
    {
        [OptionalField]
        private readonly FindUnifiedLogEventsOptions _options;

        public FindUnifiedLogEventsOptions Options
        {
            get { return _options; }
        }

        public UnifiedLogEventsRequest(ServerUrls serverUrls, AuthInfo authInfo, FindUnifiedLogEventsOptions options)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		    _options = options;
		}
    }
    
    /// <summary>
    /// Запрос на получение фрагментов с признаком стартового при включении арма 
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SpecialEventsRequest : MultipleObjectsRequest
    {
        [OptionalField]
        private readonly FindSpecialEventsOptions _options;

        public FindSpecialEventsOptions Options
        {
            get { return _options; }
        }

        public SpecialEventsRequest(ServerUrls serverUrls, AuthInfo authInfo, FindSpecialEventsOptions options)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		    _options = options;
		}
    }
    
    [Serializable]
    [GardalorSerializable]
    public class GetFrameByTimeRequest : MultipleObjectsRequest
    {
        private DateTime time;
        
        private FrameTypes frameType;
        
        private bool? findOnlyForward;

        /// <summary>
        /// Время запрашиваемого кадра
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// Тип запрашиваемого кадра
        /// </summary>
        public FrameTypes FrameType
        {
            get { return frameType; }
        }
        
        /// <summary>
        /// Выбор поиска кадра (позже запрошенного времени/раньше запрошенного времени)
        /// true - позже, false - раньше
        /// Этот параметр не учитывается для запросов к архивам, в которых используется двухзвенная адресация.
        /// Используется только при работе с rt архивом
        /// если = null, то ищем или вперед или ... по вкусу
        /// </summary>
        public bool? FindOnlyForward
        {
            get { return findOnlyForward; }
        }

        /// <summary>
        /// A null findOnlyForward lets the server pick the search direction.
        /// </summary>
        public GetFrameByTimeRequest(
            ServerUrls serverUrls,
            Guid channelId,
            DateTime time,
            bool? findOnlyForward,
            FrameTypes frameType,
            AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.time = time;
            this.findOnlyForward = findOnlyForward;
            this.frameType = frameType;
        }
    }
    
    [Serializable]
    [GardalorSerializable]
    public class GetFrameByTimeAndFrameIdRequest : MultipleObjectsRequest
    {
        
        private DateTime time;
        
        private FrameId frameId;
        private FrameTypes frameType;

        /// <summary>
        /// Время запрашиваемого кадра
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// Id запрашиваемого кадра
        /// </summary>
        public FrameId FrameId
        {
            get { return frameId; }
        }

        /// <summary>
        /// Тип запрашиваемого кадра
        /// </summary>
        public FrameTypes FrameType
        {
            get { return frameType; }
        }

        public GetFrameByTimeAndFrameIdRequest(
            ServerUrls serverUrls,
            Guid channelId,
            DateTime time,
            FrameId frameId,
            FrameTypes frameType,
            AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.time = time;
            this.frameId = frameId;
            this.frameType = frameType;
        }
    }

    /// <summary>
    /// Получить кадр по ссылке на него и смещению
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetFrameByLinkRequest : MultipleObjectsRequest
    {
        private FrameLink link;
        private int offset;
        private FrameTypes frameType;
        private bool forward;

        /// <summary>
        /// Ссылка
        /// </summary>
        public FrameLink Link
        {
            get { return link; }
        }

        /// <summary>
        /// Смещение
        /// </summary>
        public int Offset
        {
            get { return offset; }
        }

        /// <summary>
        /// Тип запрашиваемого кадра
        /// </summary>
        public FrameTypes FrameType
        {
            get { return frameType; }
        }

        /// <summary>
        /// Определяет поиск вперед или назад, причем не включая указанный
        /// </summary>
        public bool Forward
        {
            get { return forward; }
        }

        /// <summary>
        /// The forward search does not include the frame that the link points to, as stated on the
        /// Forward property.
        /// </summary>
        public GetFrameByLinkRequest(
            ServerUrls serverUrls,
            Guid channelId,
            FrameLink link,
            int offset,
            bool forward,
            FrameTypes frameType,
            AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.link = link;
            this.offset = offset;
            this.frameType = frameType;
            this.forward = forward;
        }
    }

    /// <summary>
    /// Запрос на получение кадров, идущих в потоке кадров, за кадром,
    /// на котором установлена ссылка Link
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetAdditionalFramesRequest : MultipleObjectsRequest
    {
        private FrameLink link;
        private DateTime? time;
        private FrameTypes frameType;
        private bool forward;
        private bool isCanSkip;
        private double speed;
        private bool isOnly_I;

        /// <summary>
        /// Ссылка
        /// </summary>
        public FrameLink Link
        {
            get { return link; }
        }

        /// <summary>
        /// Начальное смещение (чтобы при многократном запросе дополнительных кадров не ждать ответа на
        /// каждый запрос дополнительных фреймов)
        /// Срабатывает только при несработавшем (FrameId - frameId) и заданном (Time - startTime в запросе) времени
        /// Если это время попало на середину клипа
        /// </summary>
        public DateTime? Time
        {
            set { time = value; }
            get { return time; }
        }

        /// <summary>
        /// Тип запрашиваемого кадра
        /// </summary>
        public FrameTypes FrameType
        {
            set { frameType = value; }
            get { return frameType; }
        }

        /// <summary>
        /// Определяет поиск вперед или назад
        /// </summary>
        public bool IsForward
        {
            get { return forward; }
        }

        /// <summary>
        /// Если это архив, то определяет, нужно ли отправлять кадры, только если они без условного перехода
        /// </summary>
        public bool IsCanSkip
        {
            get { return isCanSkip; }
        }

        public double Speed
        {
            get { return speed; }
        }

        /// <summary>
        /// Если this.isCanSkip = false, то есть нужно выбирать каждый кадр, если скорость воспроизведения большая,
        /// то передавать ли только I-кадры (только для архивов)
        /// </summary>
        public bool IsOnly_I
        {
            get { return isOnly_I; }
        }

        /// <summary>
        /// time is used only as described on the Time property. It may be null, and the link alone
        /// then defines the position.
        /// </summary>
        public GetAdditionalFramesRequest(
            ServerUrls serverUrls,
            Guid channelId,
            FrameLink link,
            DateTime? time,
            FrameTypes frameType,
            bool forward,
            bool isCanSkip,
            double speed,
            bool isOnly_I,
            AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.link = link;
            this.time = time;
            this.frameType = frameType;
            this.forward = forward;
            this.isCanSkip = isCanSkip;
            this.speed = speed;
            this.isOnly_I = isOnly_I;
        }
    }
    
    /// <summary>
    /// Запрос на получение объектов с фрагментами и соответствующими кадрами
    ///
    /// Возвращает объекты VideoFragment с популярированными свойствами временных диапазонов начала и конца, а так же клипы с популярированными свойствами
    /// FramePresents и FirstFrame
    ///
    /// Если вернулись кадры - то запрос завершается этим пакетом
    /// Если вернулись фрагменты - то через несколько миллисекунд появляется пакет с кадрами
    ///
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetFragmentsRequest : MultipleObjectsRequest
    {
        private DateTime timeStamp;

        private int objectsNum;
        
        private bool forward;

        private VideoFragment startObject;

        /// <summary>
        /// С какого времени грузить фрагменты
        /// </summary>
        public DateTime TimeStamp
        {
            get { return timeStamp; }
        }

        /// <summary>
        /// Желаемое количество фрагментов в пакете ответа
        /// </summary>
        public int Limit
        {
            get { return objectsNum; }
        }

        /// <summary>
        /// Вперед или назад
        /// </summary>
        public bool Forward
        {
            get { return forward; }
        }

        public VideoFragment StartObject
        {
            get { return startObject; }
        }
        
        /// <summary>
        /// objectsNum becomes the Limit, the desired number of fragments per response packet.
        /// </summary>
        public GetFragmentsRequest(ServerUrls serverUrls, Guid channelId, DateTime timeStamp, bool forward, int objectsNum, VideoFragment startObject, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.timeStamp = timeStamp;
            this.forward = forward;
            this.objectsNum = objectsNum;
            this.startObject = startObject;
        }
    }
    
    /// <summary>
    /// Запрос на получение объектов фрагментов в заданном интервале
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetFragmentsIntervalRequest : MultipleObjectsRequest
    {
        private DateTime fromTime;

        private DateTime toTime;

        private int maxObjectsNum;
        
        [OptionalField]
        private ArchiveTypes _archiveType;

        /// <summary>
        /// Начальное время интервала
        /// </summary>
        public DateTime FromTime
        {
            get { return fromTime; }
        }

        /// <summary>
        /// Конечное время интервала
        /// </summary>
        public DateTime ToTime
        {
            get { return toTime; }
        }

        /// <summary>
        /// Максимальное количество кандидатов
        /// </summary>
        public int MaxObjectsNum
        {
            get { return maxObjectsNum; }
        }
        
        /// <summary>
        /// Тип архива, из которого необходимо запросить фрагменты
        /// </summary>
        public ArchiveTypes ArchiveType
        {
            get { return _archiveType; }
        }

        public GetFragmentsIntervalRequest(ServerUrls serverUrls, Guid channelId, DateTime fromTime, DateTime toTime,
            int maxObjectsNum, ArchiveTypes archiveType, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            this.fromTime = fromTime;
            this.toTime = toTime;
            this.maxObjectsNum = maxObjectsNum;
            _archiveType = archiveType;
        }
        
        [OnDeserialized]
#pragma warning disable 0169
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
#pragma warning restore 0169
        {
            // A missing or None archive type on the wire is treated as Dvr1, so requests from
            // senders that predate the field keep a concrete archive.
            if (_archiveType == ArchiveTypes.None)
            {
                _archiveType = ArchiveTypes.Dvr1;
            }
        }
    }
}
