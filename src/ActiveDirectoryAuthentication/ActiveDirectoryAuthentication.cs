/*
 * Declares the contracts shared across the program, covering server checks, frame and archive
 * reading, channel events, access and account checks, push messaging, service and plugin
 * lifecycles and job scheduling, plus one native color-converter binding. Nothing here holds an
 * implementation except the native declarations. Many contracts extend
 * GisLogging.IAuthStateListener. Frames build on one another: IFrameData rests on
 * Gardalor.IReferencedData and IDisposable, and IAudioFrame extends it. Much state is exposed as
 * explicit Get/Set method pairs marked SpecialName rather than as C# properties, so implementers
 * write both methods. ColorConvertorNative's three Cdecl entry points share one converter handle
 * passed by reference.
 */
using System;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Internal because it has no access modifier; both members take the same ServerInfo, one
    /// answering with a bool and the other with a string.
    /// </summary>
    interface IServerInfoChecker
    {
        bool IsServerValid(Gardalor.ClientServer.ServerInfo serverInfo);
        string DescribeServer(Gardalor.ClientServer.ServerInfo serverInfo);
    }

    /// <summary>
    /// Extends IDisposable, so a session can be held in a using block; each reader it opens is an
    /// IFrameData, which is itself disposable and needs its own disposal.
    /// </summary>
    public interface IDataSession : IDisposable
    {
        /// <summary>
        /// Callers that omit the argument pass true; OpenReaderAt takes an explicit int position
        /// instead.
        /// </summary>
        IFrameData OpenReader(bool fromStart = true);
        IFrameData OpenReaderAt(int position);
    }

    interface IComponentLoader
    {
        /// <summary>
        /// The type argument must implement GisLogging.IRequestProcessor2, so this loads one
        /// component chosen at compile time, while LoadFromAssembly works from a GardalorAssembly
        /// value.
        /// </summary>
        void LoadComponent<TComponent>() where TComponent : GisLogging.IRequestProcessor2;
        void LoadFromAssembly(GardalorAssembly assembly);
    }

    /// <summary>
    /// Only ChannelId is a C# property; state, event type, raw event and categories are separate
    /// get/set method pairs, each marked SpecialName, that an implementer must write as two
    /// methods.
    /// </summary>
    public interface IChannelEventSource
    {
        Guid ChannelId { get; set; }

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.RealTimeFrameProviding.ChannelState GetChannelState();

        [System.Runtime.CompilerServices.SpecialName]
        void SetChannelState(Gardalor.RealTimeFrameProviding.ChannelState state);

        [System.Runtime.CompilerServices.SpecialName]
        Type GetEventType();

        [System.Runtime.CompilerServices.SpecialName]
        void SetEventType(Type eventType);

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.RealTimeFrameProviding.RawEvent GetRawEvent();

        [System.Runtime.CompilerServices.SpecialName]
        void SetRawEvent(Gardalor.RealTimeFrameProviding.RawEvent rawEvent);

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.RealTimeFrameProviding.EventCategories GetEventCategories();

        [System.Runtime.CompilerServices.SpecialName]
        void SetEventCategories(Gardalor.RealTimeFrameProviding.EventCategories categories);
    }

    public interface IAccessChecker
    {
        bool IsAllowed(AccessRequest request);
    }

    /// <summary>
    /// Adds its own members to those inherited from GisLogging.IAuthStateListener; ServerState is a
    /// settable property, while the saveable form of the state can only be read.
    /// </summary>
    public interface IServerStateManager : GisLogging.IAuthStateListener
    {
        Gardalor.ServerStates ServerState { get; set; }

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.ClientServer.ServerStateSaveable GetServerStateSaveable();

        void Initialize();

        void SetTimeout(int timeout);

        void Reset();

        void Grant(Gardalor.ServerStateAccess access);

        void Close();

        /// <summary>
        /// Takes the ServerStateAccess together with the Action to run, so access and work arrive
        /// in one call rather than a Grant call followed by the caller's own code.
        /// </summary>
        void ExecuteWithAccess(Gardalor.ServerStateAccess access, Action action);
    }

    public interface IAuthTokenProvider : GisLogging.IAuthStateListener
    {
        /// <summary>
        /// Try pattern: the bool reports success and the token comes back through the out
        /// parameter, which C# requires the implementation to assign on every return path, failure
        /// included.
        /// </summary>
        bool TryGetToken(out string token);
    }

    public interface ITimestampedStatus
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool IsEnabled();

        [System.Runtime.CompilerServices.SpecialName]
        DateTime GetLastUpdated();
    }

    public interface IDisplayOptions : GisLogging.IAuthStateListener
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsVisible();

        [System.Runtime.CompilerServices.SpecialName]
        void SetIsVisible(bool value);

        [System.Runtime.CompilerServices.SpecialName]
        int GetPriority();

        [System.Runtime.CompilerServices.SpecialName]
        void SetPriority(int value);

        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsLocked();

        [System.Runtime.CompilerServices.SpecialName]
        void SetIsLocked(bool value);

        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsActive();

        [System.Runtime.CompilerServices.SpecialName]
        void SetIsActive(bool value);
    }

    public interface IUserAccessChecker : GisLogging.IAuthStateListener
    {
        /// <summary>
        /// The Task completes with the yes/no answer for the given user and object id, so callers
        /// must await it rather than read a result at once.
        /// </summary>
        System.Threading.Tasks.Task<bool> CheckUserAccessAsync(Gardalor.Config.User user, Guid objectId);
    }

    public interface IFrameData : Gardalor.IReferencedData, IDisposable
    {
        [System.Runtime.CompilerServices.SpecialName]
        Guid GetId();

        [System.Runtime.CompilerServices.SpecialName]
        DateTime GetTimestamp();

        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsKeyFrame();

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.FrameEncodingFormats GetFormat();
    }

    public interface IMessageSink : GisLogging.IAuthStateListener
    {
        void Deliver(MessageEnvelope envelope);
    }

    interface ITargetResolver
    {
        ResolvedTarget Resolve(string value, string context);
        bool TryMatch(string value, string pattern);
        bool IsValid(string value);
    }

    /// <summary>
    /// The out marker is legal because TKey appears only as a return type, but since TKey is
    /// restricted to value types the variance allows no conversion between searchers of different
    /// key types.
    /// </summary>
    public interface IArchiveSearcher<out TKey> : IDisposable where TKey : struct
    {
        [System.Runtime.CompilerServices.SpecialName]
        TKey GetCurrentKey();

        ArchiveSearchResult Search(DateTime time, Gardalor.NewArchive.SearchTypes searchType);
        /// <summary>
        /// Only this range query names its bounds as UTC; GetIntervals takes unmarked DateTime
        /// values, so callers must match the DateTimeKind each method expects.
        /// </summary>
        System.Collections.Generic.List<Gardalor.NewArchive.RecordFragment> FindFragments(DateTime fromTimeUtc, DateTime toTimeUtc);
        System.Collections.Generic.List<Gardalor.NewArchive.RecordFragment> GetFragmentsFor(DateTime time);
        System.Collections.Generic.List<Gardalor.Archiving.ArchiveDateTimeInterval> GetIntervals(DateTime fromTime, DateTime toTime);
    }

    public interface IMotionIndexBuilder
    {
        /// <summary>
        /// The index list is passed by ref, so an implementation may replace the caller's list
        /// object itself; callers must read the variable after the call, not a copy taken before
        /// it.
        /// </summary>
        void BuildMotionIndex(System.Collections.Generic.List<Gardalor.Archiving.InteractiveSearch.IndexatorPattern> patterns, ref System.Collections.Generic.List<Gardalor.Analysis.MotionObjectIndex> indexes);
    }

    public interface IMobilePushService : IDisposable, GisLogging.IAuthStateListener
    {
        void SendMessage(Gardalor.MobilePush.MobilePushRunnableMessage message);
        void SendMessage(System.Collections.Generic.List<Gardalor.MobilePush.MobilePushRunnableMessage> messages);

        bool SubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo deviceInfo);
        bool UnsubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo deviceInfo);

        bool IsDeviceSubscribed(Gardalor.MobilePush.MobilePushDeviceInfo deviceInfo);
    }

    public interface IAccountResolver : GisLogging.IAuthStateListener
    {
        SessionToken ResolveAccount(AccessRequest request);
    }

    public interface IVideoComponentsProvider : GisLogging.IAuthStateListener
    {
        VideoSource GetVideoSource();
        PlaybackController GetPlaybackController();
        IMotionIndexBuilder GetMotionIndexBuilder();
    }

    public interface ITimeRangeConfig
    {
        void SetReferenceTime(DateTime time);
        void SetLabel(string label);
    }

    public interface IBotServiceRegistrar : GisLogging.IAuthStateListener
    {
        System.Threading.Tasks.Task<BotRegistrationResult> RegisterBotServiceAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, string serviceName, Gardalor.MessengerBotIntegration.DataTransferObject.BotServiceLicenceParameters licenceParameters);
    }

    public interface IGenericQueryService
    {
        System.Collections.Generic.IEnumerable<TItem> GetItems<TItem>() where TItem : GisLogging.IAuthStateListener;
        TItem GetFirst<TItem>() where TItem : GisLogging.IAuthStateListener;
    }

    public interface IParameterValidator : GisLogging.IAuthStateListener
    {
        /// <summary>
        /// Overloaded so parameters can arrive as a NameValueCollection, which may hold several
        /// values per key, or as a Dictionary with exactly one value per key.
        /// </summary>
        bool ValidateParameters(System.Collections.Specialized.NameValueCollection parameters);
        bool ValidateParameters(System.Collections.Generic.Dictionary<string, string> parameters);
    }

    /// <summary>
    /// Each of the four events (state changed, error, frame received, stopped) is exposed as an
    /// Add/Remove method pair taking a plain EventHandler.
    /// </summary>
    public interface IServiceLifecycle
    {
        void Start();
        void Stop();

        [System.Runtime.CompilerServices.SpecialName]
        void AddStateChangedHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveStateChangedHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void AddErrorHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveErrorHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void AddFrameReceivedHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveFrameReceivedHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void AddStoppedHandler(EventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveStoppedHandler(EventHandler handler);
    }

    /// <summary>
    /// Issue handlers use the IssueEventHandler delegate rather than EventHandler, and the sink is
    /// IDisposable, so whoever owns it must dispose it.
    /// </summary>
    public interface ISelfDiagnosticsSink : IDisposable
    {
        [System.Runtime.CompilerServices.SpecialName]
        void AddIssueHandler(IssueEventHandler handler);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveIssueHandler(IssueEventHandler handler);

        void Report(Gardalor.SelfDiagnostics.SelfDiagnosticsIssue issue);

        void Flush();

        void Clear();
    }

    public interface IViewerTitleProvider : GisLogging.IAuthStateListener
    {
        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.ViewerTitleInfoType GetTitleInfoType();

        [System.Runtime.CompilerServices.SpecialName]
        void SetTitleInfoType(Gardalor.ViewerTitleInfoType titleInfoType);

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.Config.CaptionParameters GetCaptionParameters();

        [System.Runtime.CompilerServices.SpecialName]
        void SetCaptionParameters(Gardalor.Config.CaptionParameters captionParameters);
    }

    /// <summary>
    /// Internal static binding to the native McLibav library; every entry point uses the Cdecl
    /// calling convention and returns an int whose meaning is defined on the native side.
    /// </summary>
    static class ColorConvertorNative
    {
        /// <summary>
        /// The converter handle is passed by ref so the native code can write the new handle into
        /// the caller's IntPtr; source and target each carry their own FFmpeg pixel format, width
        /// and height.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("McLibav", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CreateColorConvertor(ref IntPtr convertor, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat sourceFormat, int sourceWidth, int sourceHeight, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat targetFormat, int targetWidth, int targetHeight, Gardalor.PlatformInvoke.FFmpeg.SwsFlags flags);

        /// <summary>
        /// Takes the same handle by ref along with raw source and target pointers and their byte
        /// sizes as uint; the caller owns both buffers and must keep them valid for the whole call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("McLibav", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int Convert(ref IntPtr convertor, IntPtr source, uint sourceSize, IntPtr target, uint targetSize);

        /// <summary>
        /// Passing the handle by ref lets the native side write the caller's IntPtr as it frees the
        /// converter.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("McLibav", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int FreeColorConvertor(ref IntPtr convertor);
    }

    public interface IObjectFileReader : IDisposable
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsEnabled();

        [System.Runtime.CompilerServices.SpecialName]
        void SetIsEnabled(bool value);

        [System.Runtime.CompilerServices.SpecialName]
        string GetTitle();

        [System.Runtime.CompilerServices.SpecialName]
        void SetTitle(string title);

        [System.Runtime.CompilerServices.SpecialName]
        string GetDescription();

        [System.Runtime.CompilerServices.SpecialName]
        void SetDescription(string description);

        [System.Runtime.CompilerServices.SpecialName]
        string GetFilePath();

        [System.Runtime.CompilerServices.SpecialName]
        void SetFilePath(string filePath);

        object GetNextObject();
        byte[] ReadBytes();
        void Rewind();
    }

    public interface IReportProvider : GisLogging.IAuthStateListener
    {
        /// <summary>
        /// The type argument must implement Gardalor.GUI.Reports.IReport; GetReport also takes a
        /// run-time Type, so the static type and the run-time type are given separately.
        /// </summary>
        System.Collections.Generic.IEnumerable<TReport> GetReports<TReport>() where TReport : Gardalor.GUI.Reports.IReport;
        TReport GetReport<TReport>(Type reportType) where TReport : Gardalor.GUI.Reports.IReport;
    }

    public interface IPluginHost
    {
        System.Threading.Tasks.Task StartAsync();
        System.Threading.Tasks.Task ShutdownAsync();
        System.Threading.Tasks.Task<object> ExecuteCommandAsync(Gardalor.RealTimeFrameProviding.PluginCommand command);
    }

    public interface IChannelEventBus
    {
        /// <summary>
        /// SubscribeTyped takes an extra event Type beyond plain Subscribe; Unsubscribe takes only
        /// the channel id and no handler, so it cannot single out one of several handlers on a
        /// channel.
        /// </summary>
        void SubscribeTyped(Guid channelId, Type eventType, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);
        void Subscribe(Guid channelId, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);

        void Unsubscribe(Guid channelId);

        void Publish(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent);
    }

    public interface IStreamDecoder
    {
        /// <summary>
        /// Callers that omit the optional arguments pass 5 attempts and start index 0.
        /// </summary>
        StreamDecodeResult Decode(System.IO.Stream stream, int attempts = 5, int startIndex = 0);
        bool IsReady();
    }

    public interface IConfigSynchronizer : GisLogging.IAuthStateListener
    {
        System.Threading.Tasks.Task ApplyConfigAsync(Gardalor.Config.CommonConfig config);
        System.Threading.Tasks.Task SaveAsync();
    }

    /// <summary>
    /// Listing Gardalor.IReferencedData and IDisposable again adds no members, since IFrameData
    /// already extends both; the audio frame adds size, channel count, sample depth, wave format, a
    /// byte buffer and a duration.
    /// </summary>
    public interface IAudioFrame : IFrameData, Gardalor.IReferencedData, IDisposable
    {
        [System.Runtime.CompilerServices.SpecialName]
        int GetWidth();

        [System.Runtime.CompilerServices.SpecialName]
        int GetHeight();

        [System.Runtime.CompilerServices.SpecialName]
        int GetChannelCount();

        [System.Runtime.CompilerServices.SpecialName]
        int GetBitsPerSample();

        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.Sound.WaveFormat GetWaveFormat();

        [System.Runtime.CompilerServices.SpecialName]
        byte[] GetBuffer();

        double GetDuration();
    }

    public interface IMotionObject
    {
        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.Analysis.MotionObjectIndex GetObjectIndex();

        [System.Runtime.CompilerServices.SpecialName]
        double GetScore();

        [System.Runtime.CompilerServices.SpecialName]
        string GetLabel();
    }

    interface IAppStateProvider
    {
        [System.Runtime.CompilerServices.SpecialName]
        Gardalor.Core.AppState GetAppState();

        [System.Runtime.CompilerServices.SpecialName]
        bool IsRunning();

        [System.Runtime.CompilerServices.SpecialName]
        bool IsConnected();
    }

    /// <summary>
    /// Payload and compression flag are get/set method pairs and the tag is read-only; Contains and
    /// Schedule are the only other members that take arguments.
    /// </summary>
    public interface IJobSequence : GisLogging.IAuthStateListener
    {
        [System.Runtime.CompilerServices.SpecialName]
        byte[] GetPayload();

        [System.Runtime.CompilerServices.SpecialName]
        void SetPayload(byte[] payload);

        [System.Runtime.CompilerServices.SpecialName]
        bool GetIsCompressed();

        [System.Runtime.CompilerServices.SpecialName]
        void SetIsCompressed(bool value);

        [System.Runtime.CompilerServices.SpecialName]
        object GetTag();

        void Begin();
        void Commit();
        void Rollback();
        void Pause();
        void Resume();
        void Seek();
        void Close();
        void ResetJob();

        bool Contains(Guid jobId);
        /// <summary>
        /// Schedule takes a delay as a TimeSpan, a Scheduling.JobPriority and an EventHandler, and
        /// returns the resulting ScheduledJob.
        /// </summary>
        ScheduledJob Schedule(TimeSpan delay, Scheduling.JobPriority priority, EventHandler handler);

        void Finish();
    }
}
