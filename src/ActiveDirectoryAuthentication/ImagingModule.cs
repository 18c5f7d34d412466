/*
 * Bundles independent pieces of a client module: module registration, native image-codec bindings
 * with managed colour-conversion wrappers, a per-key throttled logger, videowall feature flags, an
 * endpoint value object, address formatting, a channel event record, a server request gateway, and
 * a crash detector. Most types share no state and are used separately. The crash detector keeps
 * its progress in a JSON status file between runs. It compares that saved time with entries from
 * the "Application" system log to raise at most one crash report per instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.Util;

namespace ActiveDirectoryAuthentication 
{
	/// <summary>
	/// Module entry point; only sub-module registration does anything here.
	/// </summary>
	public class ImagingModule : ModuleBase 
	{
		/// <summary>
		/// Registers a single ModuleBase sub-module through the simple factory.
		/// </summary>
		public override void RegisterSubModules(SubModuleRegistrar builder, ModuleContext config) 
		{
			builder.RegisterModule<ModuleBase>(ModuleFactory.Simple());
		}

		/// <summary>
		/// Both this hook and the request-processor hook are left empty, so the module adds no
		/// services or request handlers of its own.
		/// </summary>
		public override void RegisterServices(ServiceRegistrar builder, ModuleContext config) {}

		public override void RegisterRequestProcessors(IRequestProcessorRegistrator registrator, ModuleContext config) { }
	}

	/// <summary>
	/// Native entry points for decoding, encoding, scaling, rotating and colour-converting images.
	/// All imports use Cdecl, and the pointer-based ones need an unsafe context and pinned buffers
	/// supplied by the caller.
	/// </summary>
	public static class JpegInterop
	{
		#region JPEG Decoder
		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int DecodeFrameFormat(byte* data, int len, int* width, int* height, int* channels,
			Ipp_JPEG_COLOR* color, Ipp_JPEG_SAMPLING* sampling, Ipp_JPEG_MODE* mode, int* jpeg_quality);

		/// <summary>
		/// Buffers returned through image or jpeg_markers are allocated natively; FreeImage and
		/// FreeYCbCr are the matching native release calls.
		/// </summary>
		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int DecodeFrame(byte* data, int len, int numer, byte** image, int* width,
			int* height, int* channels, byte** jpeg_markers, byte* jpeg_markers_lens, double* time);

		/// <summary>
		/// lenght is an in/out pointer receiving the encoded size written into dst; the caller
		/// sizes dst.
		/// </summary>
		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int EncodeFrameEx(byte* image, int width, int height, int channels, int q, byte* dst,
			int* lenght, int PlanarYCbCr);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int EncodeFrame(byte* image, int width, int height, int channels, int q, byte* dst,
			int* lenght);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int RotateFrame(byte* image, int image_width, int image_height, int channels,
			int angle,
			byte* image_RGB, int image_RGB_width, int image_RGB_height, int new_width, int new_height);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int ConvertTo32Bpp(byte** image, byte** image_RGB, int width, int height, int nSteparray,
			int nSteparrayRGB, int channels);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int ConvertToGray(byte** image, byte** image_RGB, int width, int height, int nSteparray,
			int nSteparrayRGB, int channels);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern void FastImageCopy(byte* image, byte* image_RGB, int image_width, int image_height,
			int stride);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int ScaleBitmap24_ByRust(byte** image, byte** image_RGB, int width, int height, int new_width,
			int new_height, int Channels, int nSteparray);

		/// <summary>
		/// Unlike the other imports, this one takes managed arrays of plane pointers and strides,
		/// which the marshaller passes without an unsafe block.
		/// </summary>
		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ScaleYuvByMean(IntPtr[] image, int[] stepArray, int width, int height, int channelsCount,
			IntPtr[] yuv, int[] stepArrayYuv, int newWidth, int newHeight, int fastMode);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int ScaleBitmap(byte** image, byte** image_RGB, int width, int height, int new_width,
			int new_height, int Channels, int nSteparray, int nSteparrayRGB, IppScaleQuality qualityMode);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern void FreeImage(byte** ptrs);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern void FreeYCbCr(byte** ptrs);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int YCbCr444Gray_To_BGR(byte* image, int width, int height, byte* image_RGB);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int YCbCr444_To_BGR(byte* image, int width, int height, byte* image_RGB);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int YCbCr422_To_BGR(byte* image, int width, int height, byte* image_RGB);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int YCbCr420_To_BGR(byte* image, int width, int height, byte* image_RGB);

		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int YCbCr411_To_BGR(byte* image, int width, int height, byte* image_RGB);

		/// <summary>
		/// Reorders channels from image into image_RGB, using separate row strides for source and
		/// destination.
		/// </summary>
		[DllImport("ippJpegDecoder", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern int SwapChannels(byte* image, int image_width, int image_height, int nSteparray,
			byte* image_RGB, int nSteparrayRGB);

		/// <summary>
		/// Each of these five wrappers pins both arrays, calls the matching native converter and
		/// returns its result code. A caught managed exception is logged and turned into -1. A null
		/// or empty array is pinned as a null pointer, so buffer sizes must already match width and
		/// height.
		/// </summary>
		public static unsafe int ConvertYCbCr444GrayToBgr24(byte[] pYCbCrGray, int width, int height, byte[] activePK)
		{
			var result = -1;
			try
			{
				// fixed keeps the garbage collector from moving the arrays while native code
				// writes through the pointers; the pointers are only valid inside this block.
				fixed (byte* image = pYCbCrGray)
				fixed (byte* image_RGB = activePK)
				{
					result = YCbCr444Gray_To_BGR(image, width, height, image_RGB);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Error(ex, "Error converting color from YCBCR444Gray in BGR24");
				return -1;
			}
			return result;
		}

		public static unsafe int ConvertYCbCr444ToBgr24(byte[] pYCbCr, int width, int height, byte[] activePK)
		{
			var result = -1;
			try
			{
				fixed (byte* image = pYCbCr)
				fixed (byte* image_RGB = activePK)
				{
					result = YCbCr444_To_BGR(image, width, height, image_RGB);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Error(ex, "Error converting color from YCBCR444 in BGR24");
				return -1;
			}

			return result;
		}

		public static unsafe int ConvertYCbCr422ToBgr24(byte[] pYCbCr, int width, int height, byte[] actievePK)
		{
			var result = -1;
			try
			{
				fixed (byte* image = pYCbCr)
				fixed (byte* image_RGB = actievePK)
				{
					result = YCbCr422_To_BGR(image, width, height, image_RGB);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Error(ex, "Error converting color from YCBCR422 in BGR24");
				return -1;
			}

			return result;
		}

		public static unsafe int ConvertYCbCr420ToBgr24(byte[] pYCbCr, int width, int height, byte[] actievePK)
		{
			var result = -1;
			try
			{
				fixed (byte* image = pYCbCr)
				fixed (byte* image_RGB = actievePK)
				{
					result = YCbCr420_To_BGR(image, width, height, image_RGB);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Error(ex, "Error converting color from YCBCR420 in BGR24");
				return -1;
			}

			return result;
		}

		public static unsafe int ConvertYCbCr411ToBgr24(byte[] pYCbCr, int width, int height, byte[] actievePK)
		{
			var result = -1;
			try
			{
				fixed (byte* image = pYCbCr)
				fixed (byte* image_RGB = actievePK)
				{
					result = YCbCr411_To_BGR(image, width, height, image_RGB);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Error(ex, "Error converting color from YCBCR411 in BGR24");
				return -1;
			}

			return result;
		}
		#endregion
	}

	public class LocalizedTextProvider : ReceiverModels.LocalizerBase 
	{
		/// <summary>
		/// Passes the key to the shared service hub's Translate and returns its text unchanged.
		/// </summary>
		public string Localize(string key)
			=> Runtime2.ServiceHub.GetInstance().Translate(key);
	}

	/// <summary>
	/// Suppresses repeated messages per key for a jittered timeout and appends how many calls were
	/// skipped since the last emitted message. Every public log method swallows all exceptions, so
	/// logging never throws to the caller.
	/// </summary>
	public class ThrottledLogger 
	{
		private readonly bool startPending;
		private readonly int timeoutMs;
		private readonly GisLogging.ActivityLogger logger;
		private readonly ConcurrentDictionary<string, ThrottleState> states =
			new ConcurrentDictionary<string, ThrottleState>();
		/// <summary>
		/// Fixed seed: every run produces the same sequence of jitter values across logger
		/// instances.
		/// </summary>
		private static readonly Random jitterRandom = new Random(187);

		public ThrottledLogger(string logPrefix, int timeoutms, bool enabled = false)
		{
			logger = ErrorLogger.GetLogger(logPrefix);
			// Adds up to 10% jitter; Random.Next's upper bound is exclusive, so timeoutms 1000
			// gives 1000 to 1099. Below 10, timeoutms/10 is 0 and no jitter is added.
			timeoutMs = timeoutms + jitterRandom.Next(0, timeoutms / 10);
			// When true, the first call for each new key only starts its window instead of being
			// measured against tick 0.
			startPending = enabled;
		}

		/// <summary>
		/// Example with a 1000 ms timeout: a logged call, then three calls inside the window
		/// increment the skip count. The next call after the window logs "key\ttext (3)" and resets
		/// the count.
		/// </summary>
		public void ThrottledLog(string key, string text, bool excluded = false)
		{
			try
			{
				if (ShouldLog(key, excluded, out var missedCalls))
				{
					string message = $"{key}\t{text} ({missedCalls})";
					logger.Info(message);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Shared body for the exception-carrying variants; the log delegate selects the severity
		/// method.
		/// </summary>
		private void ThrottledLogWithException(string key, Exception ex, string text, bool excluded, Action<Exception, string> log)
		{
			try
			{
				if (ShouldLog(key, excluded, out var missedCalls))
				{
					string message = $"{key}\t{text} ({missedCalls})";
					log(ex, message);
				}
			}
			catch
			{
			}
		}

		public void ThrottledErrorWithException(string key, Exception ex, string text, bool excluded = false)
			=> ThrottledLogWithException(key, ex, text, excluded, logger.Error);

		public void ThrottledFatalWithException(string key, Exception ex, string text, bool excluded = false)
			=> ThrottledLogWithException(key, ex, text, excluded, logger.Fatal);

		public void ThrottledWarn(string key, string text, bool excluded = false)
		{
			try
			{
				if (ShouldLog(key, excluded, out var missedCalls))
				{
					string message = $"{key}\t{text} ({missedCalls})";
					logger.Warn(message);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Forgets all keys, so the next call for any key starts again from a fresh state.
		/// </summary>
		public void ClearThrottleState()
			=> states.Clear();

		/// <summary>
		/// Decides whether key may log now and reports how many calls were skipped before this one.
		/// State fields are updated with Interlocked so concurrent callers on one key see whole
		/// values.
		/// </summary>
		private bool ShouldLog(string key, bool excluded, out int missedCalls)
		{
			var state = GetState(key);
			// Read before any reset, so the emitted message carries the count of calls suppressed
			// since the previous one.
			missedCalls = state.skippedCount;
			// A pending state is armed here on first use: its window starts at this call, so an
			// immediately following elapsed check measures from now.
			if (state.isPending == 1)
			{
				Interlocked.Exchange(ref state.lastLogTicks, Environment.TickCount);
				Interlocked.Exchange(ref state.isPending, 0);
			}
			// The elapsed test against lastLogTicks uses the jittered timeout from the
			// constructor.
			bool elapsed = TickTimeHelper.IsElapsed(state.lastLogTicks, timeoutMs);
			// excluded forces logging regardless of the window; either way the window restarts and
			// the skip count clears.
			if (excluded | elapsed)
			{
				Interlocked.Exchange(ref state.lastLogTicks, Environment.TickCount);
				Interlocked.Exchange(ref state.skippedCount, 0);
				return true;
			}
			Interlocked.Increment(ref state.skippedCount);
			return false;
		}

		/// <summary>
		/// Returns the existing state for key or creates one with zero ticks, zero misses and
		/// pending set from startPending.
		/// </summary>
		private ThrottleState GetState(string key)
		{
			if (!states.TryGetValue(key, out var state))
			{
				var enabled = Convert.ToInt32(startPending);
				state = new ThrottleState(0, 0, enabled);
				states.TryAdd(key, state);
			}
			return state;
		}

		/// <summary>
		/// Mutable holder whose fields are public so they can be passed by ref to Interlocked.
		/// </summary>
		private class ThrottleState 
		{
			public int lastLogTicks;
			public int skippedCount;
			public int isPending;

			public ThrottleState(int time, int misses, int enabled)
			{
				lastLogTicks = time;
				skippedCount = misses;
				isPending = enabled;
			}
		}
	}

	public class VideowallFeatures : FeatureFlagsBase, GisLogging.IAuthStateListener
	{
		private readonly ICommonConfigReader commonConfigReader;
		private readonly IRtChannelsProvider rtChannelsProvider;
		public virtual bool SupportsMultiMonitor() => false;
		public bool IsReadOnly() => false;
		public bool IsAlwaysEnabled() => true;

		/// <summary>
		/// Without a stored common config there is no access. Otherwise access is granted when at
		/// least one user group may configure the videowall; an empty group list yields false.
		/// </summary>
		public bool HasVideowallAccess()
		{
			if (!commonConfigReader.ConfigExists)
				return false;
			return commonConfigReader.GetCommonConfig().UserGroups.Any(userGroup => userGroup.CanConfigureVideowall);
		}

		public bool IsExperimental() => false;

		public VideowallFeatures(ICommonConfigReader commonConfigReader, IRtChannelsProvider rtChannelsProvider)
		{
			this.commonConfigReader = commonConfigReader;
			this.rtChannelsProvider = rtChannelsProvider;
		}

		/// <summary>
		/// authInfo is not consulted; the channel is looked up by camera GUID alone.
		/// </summary>
		public RealTimeCameraChannel GetRealTimeChannel(
			Guid cameraInfoGuid, Gardalor.AuthInfo authInfo)
			=> rtChannelsProvider.GetRealTimeCameraChannel(cameraInfoGuid);

		/// <summary>
		/// Both conversions return the input unchanged, so display names and storage keys are
		/// identical.
		/// </summary>
		public string ToDisplayName(string from) => from;

		public string ToStorageKey(string from) => from;
	}

	/// <summary>
	/// Immutable endpoint of host, port and two credential strings.
	/// </summary>
	public sealed class HostEndpoint 
	{
		private readonly string host;
		private readonly int port;
		private readonly string login;
		private readonly string password;

		public HostEndpoint(string host, int port, string login, string password)
		{
			this.host = host;
			this.port = port;
			this.login = login;
			this.password = password;
		}

		public string Host() => host;

		public int Port() => port;

		/// <summary>
		/// Category returns the login field and Label returns the password field.
		/// </summary>
		public string Category() => login;

		public string Label() => password;

		public string FormatAddress()
			=> $"{Host()}:{Port()}";

		/// <summary>
		/// Equal only when all four values match; string != compares by ordinal value and treats
		/// two nulls as equal.
		/// </summary>
		public bool IsSameEndpoint(HostEndpoint other)
		{
			if (other == null)
			{
				return false;
			}
			if (Port() != other.Port())
			{
				return false;
			}
			if (Host() != other.Host())
			{
				return false;
			}
			if (Category() != other.Category())
			{
				return false;
			}
			if (Label() != other.Label())
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Builds "ip:port" from a URL via UrlHelper, falling back to the bare IP part.
	/// </summary>
	public static class AddressFormatter
	{
		public static string FormatIpAndPort(string url)
		{
			string ip = UrlHelper.GetAddrPointPart(url, AddrPointPart.IpAddress, string.Empty);
			string port = UrlHelper.GetAddrPointPart(url, AddrPointPart.Port, string.Empty);
			// An empty port part drops the colon, so only the IP part is returned.
			if (!string.IsNullOrEmpty(port))
			{
				return ip + ":" + port;
			}
			return ip;
		}
	}

	/// <summary>
	/// Plain mutable record of one channel's state and its triggering event, exposed through the
	/// event-source interface.
	/// </summary>
	internal sealed class ChannelStateRecord : IChannelEventSource 
	{
		private Guid channelId;
		private ChannelState state;
		private Type eventType;
		private RawEvent rawEvent;
		private EventCategories categories;

		public Guid ChannelId { get => channelId; set => channelId = value; }
		public ChannelState GetChannelState() => state;
		public void SetChannelState(ChannelState v) => state = v;
		public Type GetEventType() => eventType;
		public void SetEventType(Type v) => eventType = v;
		public RawEvent GetRawEvent() => rawEvent;
		public void SetRawEvent(RawEvent v) => rawEvent = v;
		public EventCategories GetEventCategories() => categories;
		public void SetEventCategories(EventCategories v) => categories = v;
	}

	/// <summary>
	/// Thin gateway that forwards requests to the proxy frame reader.
	/// </summary>
	internal class ServerRequestGateway : ServerTransportBase 
	{
		/// <summary>
		/// The cast throws InvalidCastException when the received object is not a TReply.
		/// </summary>
		public TReply ReceiveObject<TReply>(ServerRequest request)
			=> (TReply)ProxyFrameReader.ReceiveObject(request);

		public void ExecuteCommand(CommandRequest executeServerCommandResponse)
			=> ProxyFrameReader.ExecuteServerCommand(executeServerCommandResponse);
	}

	/// <summary>
	/// Reports a past application crash found in the system "Application" log, once per instance.
	/// </summary>
	internal sealed class ApplicationCrashDetector : CrashNotifierBase 
	{
		private readonly ReceiverModels.FileTransactionManager fileTransactionManager;
		private readonly ITargetResolver eventLogHelper;
		private readonly string diagnosticsFolder = Path.Combine(AppDataPaths.GetAppDataFolder(), "SelfDiagnostics");
		/// <summary>
		/// Only entries with event id 1000 qualify.
		/// </summary>
		private readonly long[] crashEventIds = {1000L};
		/// <summary>
		/// Set on the first Process call, so later calls do nothing even when detection failed.
		/// </summary>
		private bool processed;
		private DateTime lastDetectionTime;
		private readonly string machineName = Environment.MachineName;
		public ApplicationCrashDetector(ReceiverModels.FileTransactionManager fileTransactionManager,
			ITargetResolver eventLogHelper)
		{
			if (fileTransactionManager == null)
			{
				throw new ArgumentNullException(nameof(fileTransactionManager));
			}
			if (eventLogHelper == null)
			{
				throw new ArgumentNullException(nameof(eventLogHelper));
			}
			this.fileTransactionManager = fileTransactionManager;
			this.eventLogHelper = eventLogHelper;
			// Failures to reach the log or its "application error" source are only logged.
			// Construction still succeeds, and a later read failure is caught in FindCrashReport.
			if (!this.eventLogHelper.TryMatch("Application",
					machineName))
			{
				ErrorLogger.GetLogger("SelfDiagnostics")
					.Error("Could not create an emergency termination module Application  " + machineName);
				return;
			}
			if (!this.eventLogHelper.IsValid("application error"))
			{
				ErrorLogger.GetLogger("SelfDiagnostics")
					.Error("Could not create an emergency termination module Application  " + machineName);
			}
		}

		public override void Process()
		{
			if (processed)
			{
				return;
			}
			DetectCrash();
		}

		private void DetectCrash()
		{
			processed = true;
			CrashReport report = FindCrashReport();
			if (report != null)
			{
				NotifyCrash(report);
			}
		}

		/// <summary>
		/// On the first run, with no status file, it records the current time and reports nothing,
		/// so earlier crashes are never reported. On later runs it scans log entries written after
		/// the saved time and stops at the first crash match. It then saves the current time, so
		/// each entry is examined by at most one run. Any exception is logged as a warning and
		/// yields null.
		/// </summary>
		private CrashReport FindCrashReport()
		{
			try
			{
				string statusFilePath = Path.Combine(diagnosticsFolder, "ApplicationCrashStatus.txt");
				if (!fileTransactionManager.FileExists(statusFilePath))
				{
					var applicationCrashTempState =
						new ApplicationCrashNotifierTempState {LastDetectionDataTime = DateTime.Now};
					fileTransactionManager.WriteAllBytes(statusFilePath,
						Encoding.UTF8.GetBytes(JsonHelper.Serialize(applicationCrashTempState)));
					return null;
				}
				var stateBytes = fileTransactionManager.ReadAllBytes(statusFilePath);
				var savedState =
					JsonHelper.Deserialize<ApplicationCrashNotifierTempState>(Encoding.UTF8.GetString(stateBytes));
				// Also seeds the field that IsCrashEvent compares and advances.
				lastDetectionTime = savedState.LastDetectionDataTime;
				IReadOnlyCollection<SystemLogEntry> readOnlyCollection =
					eventLogHelper.Resolve("Application", machineName).GetEntries();
				CrashReport report = null;
				// Walks the returned collection in reverse, keeping only entries newer than the
				// saved detection time.
				foreach (SystemLogEntry entry in from a in readOnlyCollection.Reverse()
				         where a.GetTimeWritten() > lastDetectionTime
				         select a)
				{
					if (IsCrashEvent(entry))
					{
						var crashReport = new CrashReport
							(Gardalor.SelfDiagnostics.Issues.IssueCode.ApplicationHasCrashed);
						crashReport.AddDetails(entry.GetMessage());
						crashReport.DateTime = entry.GetTimeWritten();
						report = crashReport;
						break;
					}
				}
				// Written whether or not a crash was found, moving the lower bound for the next
				// run to now.
				savedState.LastDetectionDataTime = DateTime.Now;
				fileTransactionManager.WriteAllBytes(statusFilePath,
					Encoding.UTF8.GetBytes(JsonHelper.Serialize(savedState)));
				return report;
			}
			catch (Exception ex)
			{
				ErrorLogger.GetLogger("SelfDiagnostics").Warn(ex, "Error searching in the log");
			}
			return null;
		}

		/// <summary>
		/// A crash entry needs all of the following: event id 1000, a source containing
		/// "application error" in any case, the Error entry type, and the client name in its
		/// message. It must also be newer than the last detected time.
		/// </summary>
		private bool IsCrashEvent(SystemLogEntry entry)
		{
			if (!crashEventIds.Any(t => t == entry.GetEventId()))
			{
				return false;
			}
			if (!entry.GetSource().ToLowerInvariant().Contains("application error".ToLowerInvariant()))
			{
				return false;
			}
			if (entry.GetEntryType() != EventLogEntryType.Error)
			{
				return false;
			}
			if (!entry.GetMessage().ToLowerInvariant().Contains("macroscopclient".ToLowerInvariant()))
			{
				return false;
			}
			if (lastDetectionTime >= entry.GetTimeWritten())
			{
				return false;
			}
			// Advancing the time here means an entry at or before this time cannot match again
			// during this scan.
			lastDetectionTime = entry.GetTimeWritten();
			return true;
		}
	}
}
