/*
 * Declares the contracts shared across the program: request processing, registering and resolving
 * services, user and server session data, plugin metadata, archive reading and writing, video
 * frame access, channel binding, scheduling, diagnostics callbacks and access checks. Several
 * interfaces extend IService, the constraint that IServiceBinder and IServiceLocator put on the
 * types they bind and resolve. Nothing here has behavior; each interface only fixes signatures, so
 * changing a member changes every implementer and caller at once.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Archiving.Writing;
using Gardalor.Authorization;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Core;
using Gardalor.DbConfig;
using Gardalor.DecodingSystem;
using Gardalor.DecodingSystem.SelfDiagnostices;
using Gardalor.DecodingSystem.SelfDiagnostices.DiskSpaceDiagnostics;
using Gardalor.Exporting;
using Gardalor.FileWritingServerService;
using Gardalor.IndexingArchive.Extaction;
using Gardalor.IndexingArchive.ForScheduling;
using Gardalor.IndexingArchive.Runnable;
using Gardalor.IndexingArchive.Search;
using Gardalor.MobilePush;
using Gardalor.Monitoring;
using Gardalor.NewArchive;
using Gardalor.NewRequestProcessing;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Replication;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.DiagnosticsObjects;
using Autofac;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Drawing;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;

        /// <summary>
        /// Both members return ProcessResult. Execute also receives a frame-provider locator from
        /// the caller.
        /// </summary>
        public interface IRequestProcessor2 : IService {
            ProcessResult Execute(IRawFrameProviderLocator locator);

            ProcessResult Prepare();
        }
    /// <summary>
    /// A mutable value type. Assigning it copies all three fields, so changing a copy leaves the
    /// original unchanged. It has the same layout as Vector3D but is a separate type.
    /// </summary>
    public struct Point3D {
        public double X;
        public double Y;
        public double Z;
    }
        public interface IServiceBinder {
            /// <summary>
            /// The constraints are checked at compile time: TImplementation must be assignable to
            /// TService, and both must be IService types.
            /// </summary>
            void Bind<TService, TImplementation>() where TService : IService where TImplementation : TService;

            /// <summary>
            /// Takes an existing instance instead of a type to construct.
            /// </summary>
            void Register<TService>(TService service) where TService : IService;

            /// <summary>
            /// Like Bind, but the binding is tied to a SubsystemRegistration, the same type that
            /// ISubsystemLoader.Remove accepts.
            /// </summary>
            void Link<TService, TImplementation>(SubsystemRegistration registration) where TService : IService where TImplementation :
                TService;
        }
        public interface IServerConnectionInfo {
            Guid Id { get; }

            string ServerUrl { get; }

            Guid SessionId { get; }

            bool IsConnected { get; }

            Guid UserId { get; }

            string Login { get; }

            Guid ServerId { get; }

            AuthInfo Credentials { get; }
        }
        public interface IPluginInfo : IService {
            string Name { get; }

            string Version { get; }

            string Description { get; }

            int Priority { get; }
        }
        public static class SwapConstants
            {
                /// <summary>
                /// As a const, the value is copied into every assembly that references it, so
                /// changing it requires rebuilding those assemblies.
                /// </summary>
                public const string Swap = "swap";
            }
        public interface IUserSession {

            IServerSession ServerSession { get; }

            void SendEvent(CoreEvent ev);

            string UserName { get; }

            Guid UserId { get; }

            AuthInfo Credentials { get; }
        }
        public interface IRunnableService : IService {
            void Run();
        }
        /// <summary>
        /// Scores an object index against a pattern index and can append text to log. The caller
        /// supplies the color comparison, so scoring can be varied without a new delegate type.
        /// </summary>
        public delegate double PatternMatchScorer(VideoObjectIndex objIx1, VideoObjectIndex patternIx2,
            List<string> log,
            Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);
        public interface IArchiveIntervalProvider : IService {

            /// <summary>
            /// Asynchronous. One call covers every channel in channelIds over the span from
            /// fromTime to toTime.
            /// </summary>
            Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime fromTime, DateTime toTime);
        }
        internal interface IScheduleEntry
            {
                /// <summary>
                /// The member name keeps the spelling IsSheduled, and every implementation must use
                /// it exactly.
                /// </summary>
                bool IsSheduled(DateTime utcTime, SelectedStatus status);
                int Priority { get; }
            }
        public interface IPeriodicTask
            {
                /// <summary>
                /// Both properties are settable, so callers can enable a task or change its
                /// interval after it is created.
                /// </summary>
                bool IsEnabled { get; set; }

                TimeSpan Interval { get; set; }

                void Start();

                void Stop();
            }
        /// <summary>
        /// Bindings are keyed by a source and target pair, and Unbind takes the same pair. The
        /// binder is also disposable.
        /// </summary>
        public interface IChannelBinder : IDisposable {
            void Bind(Guid sourceId, Guid targetId);

            void Unbind(Guid sourceId, Guid targetId);
        }
        public interface IIssueNotifier {

            /// <summary>
            /// Both events use IssueReportedHandler, so one handler method can subscribe to either
            /// of them.
            /// </summary>
            event IssueReportedHandler StatusChanged;

            event IssueReportedHandler ErrorRaised;
        }
        public interface IAccessChecker {

            bool CheckPermission(int level, string key);

            bool CheckRights(int level, string key);
        }
        public interface ISubsystemLoader {

            /// <summary>
            /// The constraint is IRequestProcessor, not IRequestProcessor2.
            /// </summary>
            void AddProcessor<TProcessor>() where TProcessor : IRequestProcessor;

            void Remove(SubsystemRegistration registration);

            void Load<TCommand>(string name) where TCommand : IServerCommand;
        }
    public struct Vector3D {
        public double X;
        public double Y;
        public double Z;
    }
        public interface ITransformer {
            AnalysisResult Transform(IMediaSource source, double factor);
        }
        public interface IArchiveSynchronizerFactory {
            /// <summary>
            /// The returned synchronizer is an IArchiveSession that is given the writer it should
            /// use.
            /// </summary>
            IArchiveSession CreateSynchronizer(Guid channelId, IFrameWriter2 writer);

            IArchiveSession CreateExternalReplicationArchiveSynchronizer(Guid chanelId,
                IFrameWriter2 archiveFramesWriterStream, ArchiveTypes archiveType,
                ReplicationSheduler replicationSheduler);
        }
        /// <summary>
        /// Through IFrameMetadata it also exposes SourceId, CapturedAt, IsComplete and
        /// EncodingFormat, and it can be disposed.
        /// </summary>
        public interface IVideoFrame2 : IDisposable, IReferencedData, IFrameMetadata {
            int Left { get; }

            int Top { get; }

            int Width { get; }

            int Height { get; }

            int Stride { get; }

            DateTime Timestamp { get; }

            McPixelFormats Format { get; }

            bool IsKeyFrame { get; }

            double ScaleX { get; }

            double ScaleY { get; }

            int OffsetX { get; }

            int OffsetY { get; }

            /// <summary>
            /// Returns the IVideoFrame2 interface type, not a concrete frame type.
            /// </summary>
            IVideoFrame2 Clone();

            VideoRequiredTypes ProcessingRequirements { get; }

            VideoRequiredTypes ProvidedTypes { get; }
        }
        public interface IRecorderFactory {

            IVideoPlayer Create(bool isDvr, Guid channelId);
        }
        public interface ISimilarObjectSearcher {
            List<int> FindSimilarObjectsIndexes(IMediaSource abstractIndex,
                List<Guid> searchChannels);
        }
        /// <summary>
        /// Adds overloads that take a runtime Type and have no IService constraint, unlike the
        /// generic methods in IServiceLocator.
        /// </summary>
        internal interface IServiceLocator2 : IServiceLocator
            {
                TService GetService<TService>(Type serviceType);

                IEnumerable<TService> GetServices<TService>(Type serviceType);
            }
        public interface IRealTimeChannelHost : IService, ILoggedService {
            void ExecuteChannelCommand(ChannelCommand channelCommand);

            RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
        }
        public interface IFragmentProvider {

            List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime,
                int maxObjectsNum, AuthInfo authInfo);
        }
        /// <summary>
        /// Receives all reported issues in a single list per call.
        /// </summary>
        public delegate void SelfDiagnosticsHandler(List<SelfDiagnosticsIssue> issues);
        public interface IArchiveFrameWriter {
            bool IsArchiveOpen();

            /// <summary>
            /// Takes a batch of frames and reports success as a bool. IsArchiveOpen lets callers
            /// check the archive's state first.
            /// </summary>
            bool WriteFramesToArchive(RawFrameWrapper[] frames);
        }
        public interface IServiceLocator
            {
                IEnumerable<TService> GetServices<TService>() where TService : IService;

                TService GetService<TService>() where TService : IService;
            }
        public interface IFrameMetadata : IDisposable, IReferencedData {
            Guid SourceId { get; }

            DateTime CapturedAt { get; }

            bool IsComplete { get; }

            FrameEncodingFormats EncodingFormat { get; }
        }
        public interface IStreamDecoder {

            /// <summary>
            /// Default values are compiled into each call site, so Decode(stream) is the same as
            /// Decode(stream, 5, 0) in the calling assembly.
            /// </summary>
            IPayloadWriter Decode(Stream stream, int depth = 5, int offset = 0);
        }
