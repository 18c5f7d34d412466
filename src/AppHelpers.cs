/*
 * Gathers process-wide settings and static helpers used across the application: tick-count and
 * DateTime timeout checks, byte-array search and comparison, BinaryFormatter cloning, comparison
 * and Base64 transport, file and directory work, child-process launching and address-string
 * parsing. Address helpers chain together, so GetHost and GetPort pass text through IsValidUrl,
 * then GetHostAndPort, then the regex in GetAddressPart. The static constructor runs before any
 * member is used; it can turn IsProxyEnabled off and calls EnableUnsafeHeaderParsing.
 * PlatformServices and ActiveConfigurator are built lazily on first access. RestartApplication
 * starts a new client process and then ends this one through CollectAndExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using log4net;
using System.ServiceModel;

using Gardalor;

using Newtonsoft.Json;

using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Configuration;
using System.Globalization;

public static class AppHelpers
{
	public static int ThreadStackSize
	{
		// Goes through PlatformServices, so reading this throws InvalidOperationException when no
		// IServerFacade was loaded; CreateNamedThread depends on it for every thread it builds.
		get { return PlatformServices.GetUserInfo().ThreadStackSize; }
	}
	public static XmlWriterSettings XmlWriterOptions
	{
		get
		{
			// A new settings object is built on every get, so a caller can change its copy without
			// affecting other callers.
			return new XmlWriterSettings
					   {
						   Indent = true,
						   IndentChars = "  ",
						   NewLineChars = "\r\n",
						   Encoding = Encoding.UTF8
					   };
		}
	}
	public static string SerializeToXml( Type type, object obj )
	{
		var sb = new StringBuilder();
		using ( XmlWriter xmlWriter = XmlWriter.Create( sb, XmlWriterOptions ) )
		{
			// The second argument is the default namespace, applied to elements whose type does
			// not declare its own namespace.
			var serializer = new XmlSerializer( type, "http://www.vendor.example" );
			serializer.Serialize( xmlWriter, obj );
			return sb.ToString();
		}
	}
	public static readonly object SyncRoot = new object();
	public static int RetryDelayMs = 350;
	public static double DefaultRatio = 0.1;
	public static double MaxRatio = 1.0;
	public static double TimeoutSeconds = 20.0;
	public static int ThreadCount = 8;
	public static double ScaleFactor = 2.0;
	public static bool UseCache = true;
	public static bool IsDefaultEnabled = true;

	/// <summary>
	/// System.Random is not thread-safe, so every draw locks the one shared instance; maxValue is
	/// exclusive, so NextRandom(0, 3) yields 0, 1 or 2.
	/// </summary>
	public static int NextRandom(int minValue, int maxValue)
	{
		lock ( random )
		{
			return random.Next( minValue, maxValue );
		}
	}
	public static int NextRandom()
	{
		lock ( random )
		{
			return random.Next();
		}
	}
	public static IServerAuthorization Authorization = new LegacyAuthService();
	/// <summary>
	/// Static field initializers run in textual order before the static constructor, so this
	/// instance exists before any NextRandom call.
	/// </summary>
	private static readonly Random random = new Random();
	public static int MonitorIndex = -1;
	public static bool UseNoSplash;
	public static bool IsTestMode = false;
	public static bool IsOfflineMode = false;
	public const int DefaultDelayMs = 4200;
	public static double ConnectTimeoutSeconds = 30.0;
	/// <summary>
	/// If a file with this name sits in the executable directory, the static constructor sets
	/// IsProxyEnabled to false.
	/// </summary>
	private static string ProxyMarkerFileName = "EnableHttpProxy";
	/// <summary>
	/// Volatile so a change made on one thread is seen by reads on other threads without a lock.
	/// </summary>
	public static volatile bool IsProxyEnabled = true;
	public const int WaitTimeoutMs = 60000;
	public static int ProbeTimeoutMs = 5000;
	public static readonly BackoffSettings ProtocolSettings = new BackoffSettings();
	public const int MaxFrameBufferCount = 8;
	/// <summary>
	/// One day of margin from the DateTime limits, so shifting either bound by less than a day
	/// still gives a representable DateTime.
	/// </summary>
	public static DateTime MinValidDate = DateTime.MinValue.AddDays( 1 );
	public static DateTime MaxValidDate = DateTime.MaxValue.AddDays( -1 );
	public static TimeSpan RetryInterval = TimeSpan.FromSeconds( 3 );

	public static bool IsLegacyMode
	{
		get { return false; }
	}

	public static bool IsValidUrl( string url )
	{
		if ( String.IsNullOrEmpty( url ) )
			return false;

		if ( url.IndexOf( "://", StringComparison.Ordinal ) < 0 )
			url = "http://" + url;

		if ( !Uri.IsWellFormedUriString( url, UriKind.Absolute ) )
			return false;

		return true;
	}

	public static string GetHostAndPort( string url )
	{
		// The scheme is added again here because IsValidUrl changed only its own copy of the
		// string.
		if ( !IsValidUrl( url ) )
			throw new GardalorException( "Некорректный URL: " + url );

		if ( url.IndexOf( "://", StringComparison.Ordinal ) < 0 )
			url = "http://" + url;

		var uri = new Uri( url );

		// Authority leaves out a port equal to the scheme default, so port 80 has to be restored
		// by hand when it was written.
		string hostPortPath = uri.Authority;
		if ( uri.Port == 80 ) {
			int colonCount = url.Count( chr => chr == ':' );;
			if ( colonCount == 2 )
				hostPortPath += ":80";
		}

		return hostPortPath;
	}

	public static string GetHost( string addrPoint )
	{
		return GetAddressPart( GetHostAndPort( addrPoint ), AddrPointPart.IpAddress, string.Empty );
	}

	public static int GetPort( string addrPoint, int defPort = 8080 )
	{
		// When the address carries no port, the port group is empty and defPort is parsed instead:
		// "cam:554" gives 554, "cam" gives 8080.
		return int.Parse( GetAddressPart( GetHostAndPort( addrPoint ), AddrPointPart.Port, defPort.ToString() ) );
	}

	public static int GetDateHash( DateTime date )
	{
		long ticks = date.Ticks;
		// Folds the 64-bit tick count into 32 bits by XORing its low and high halves; ticks
		// shifted right by 32 always fit in an int.
		return unchecked ( (int)ticks ) ^ ( (int)( ticks >> 32 ) );
	}

	public static string TrimDriveRoot( string mediaPath )
	{
		// Only a path ending in ":\" and longer than two characters changes: "E:\" becomes "E",
		// while ":\" alone or "E:\media" are returned as given.
		if ( !String.IsNullOrEmpty( mediaPath ) && mediaPath.Length > 2 && 
			mediaPath[ mediaPath.Length - 2 ] == ':' && mediaPath[ mediaPath.Length - 1 ] == '\\')
			return mediaPath.Substring( 0, mediaPath.Length - 2 );

		return mediaPath;
	}

	/// <summary>
	/// 64 * 1024 * 1024 = 67,108,864 bytes; the product still fits in int before it widens to long.
	/// </summary>
	public const long MaxPayloadBytes = 64 * 1024 * 1024; //64Mb

	/// <summary>
	/// Runs once, before the first member access; an exception escaping a type initializer would
	/// leave every member of the class unusable, hence the catch around the header-parsing call.
	/// </summary>
	static AppHelpers()
	{
		if ( File.Exists( Path.Combine( AppEnvironment.ExecutableDirectory, ProxyMarkerFileName ) ) )
			IsProxyEnabled = false;

		try { EnableUnsafeHeaderParsing(); }
		catch( Exception ex ) { LogHost.LogException( ex, "" ); }
	}

	/// <summary>
	/// A null argument counts as absent, so the other value wins: (null, 5) gives 5, (3, 5) gives
	/// 3, equal values return dt2 and two nulls give null.
	/// </summary>
	public static DateTime? MinDate( DateTime? dt1, DateTime? dt2 )
	{
		if ( !dt2.HasValue )
			return dt1;

		if ( !dt1.HasValue || dt1.Value >= dt2.Value )
			return dt2;

		return dt1;
	}

	/// <summary>
	/// Mirror of MinDate: null means absent, equal values return dt2, and (3, 5) gives 5.
	/// </summary>
	public static DateTime? MaxDate( DateTime? dt1, DateTime? dt2 )
	{
		if ( !dt2.HasValue )
			return dt1;

		if ( !dt1.HasValue || dt1.Value <= dt2.Value )
			return dt2;

		return dt1;
	}

	/// <summary>
	/// Objects count as equal when BinaryFormatter writes the same bytes for both, so every object
	/// in each graph must be serializable; errors are logged and then rethrown to the caller.
	/// </summary>
	public static bool AreSerializedEqual( object o1, object o2 )
	{
		try
		{
			byte[] bytes1;
			using ( var stream = new MemoryStream() ) {
				var formatter = new BinaryFormatter();
				formatter.Serialize( stream, o1 );
				bytes1 = stream.ToArray();
			}

			byte[] bytes2;
			using ( var stream = new MemoryStream() ) {
				var formatter = new BinaryFormatter();
				formatter.Serialize( stream, o2 );
				bytes2 = stream.ToArray();
			}

			// The length check comes first so the loop below never indexes past the end of bytes2.
			if ( bytes1.Length != bytes2.Length )
				return false;

			for ( int i = 0; i < bytes1.Length; i++ )
				if ( bytes1[ i ] != bytes2[ i ] )
					return false;

			return true;
		}
		catch ( Exception ex ) 
		{
			LogHost.LogException( ex, "Ошибка при сравнении объектов. edgd35gfgnf" );
			throw;
		}
	}

	public static bool IsTickIntervalElapsed( int oldTime, double timeout )
	{
		// Environment.TickCount wraps about every 49.7 days; with unchecked int subtraction the
		// difference stays right across one wrap, and a negative result, an oldTime ahead of now,
		// counts as elapsed.
		var elapsed = Environment.TickCount - oldTime;
		return elapsed > timeout || elapsed < 0;
	}

	public static bool RefreshTickTimer( ref int opTime,double timeout )
	{
		// если время не делится, фиксируем принудительно началом операции
		int newTime = Environment.TickCount;
		// A caller polling this in a loop gets true once per timeout: with opTime 1000, now 1500
		// and timeout 400, the 500 ms elapsed gives true and opTime becomes 1500.
		int elapsed = newTime - opTime;
		bool result = elapsed > timeout || elapsed < 0;
		// opTime moves only when the interval has passed, so false results keep counting from the
		// same start.
		if ( result ) opTime = newTime;

		return result;
	}

	public static bool RefreshNullableTickTimer( ref int? opTime, double timeout, bool resultOnFirstRefresh = false )
	{
		// The first call only stamps the current tick count and reports resultOnFirstRefresh;
		// timing starts from that stamp.
		if ( !opTime.HasValue )
		{
			opTime = Environment.TickCount;
			return resultOnFirstRefresh;
		}

		int newTime = Environment.TickCount;
		int elapsed = newTime - opTime.Value;
		bool result = elapsed > timeout || elapsed < 0;
		if ( result ) opTime = newTime;
		return result;
	}

	public static bool RefreshTickTimerInclusive( ref int opTime,double timeout )
	{
		// если время не делится, фиксируем принудительно началом операции
		int newTime = Environment.TickCount;
		int elapsed = newTime - opTime;
		// Unlike RefreshTickTimer this fires when elapsed equals the timeout: with elapsed 1000
		// and timeout 1000 this returns true, while RefreshTickTimer returns false.
		bool result = elapsed >= timeout || elapsed < 0;
		if ( result ) opTime = newTime;

		return result;
	}

	//Возвращает true, если с момента первого вызова с данными параметрами (oldTime) прошло меньше timeout
	//При первом вызове использовать oldTime=Environment.TickCount
	public static bool IsTickWithinInterval( int oldTime, double timeout )
	{
		// The exact complement of IsTickIntervalElapsed except when elapsed equals timeout, where
		// both return false; a negative elapsed counts as outside the interval.
		int elapsed = Environment.TickCount - oldTime;
		return elapsed < timeout && !( elapsed < 0 );
	}

	public static bool IsDateIntervalElapsed( DateTime newTime, DateTime oldTime, double timeout, bool isResultConsidersNegativeValue = true )
	{
		try
		{
			// DateTime subtraction ignores Kind, so both values must use the same clock, local or
			// UTC.
			double elapsed = ( newTime - oldTime ).TotalMilliseconds;

			return elapsed > timeout ||
				 ( isResultConsidersNegativeValue && elapsed < 0 );
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "IsTimeOver for DateTime" );
		}
		// Reached only after an exception, which is then treated as an elapsed interval.
		return true;
	}

	public static bool RefreshDateTimer( DateTime now, ref DateTime opTime, double timeout )
	{
		// Starts true so that if the calculation throws, the timer still resets to now and reports
		// elapsed.
		bool result = true;

		try
		{
			// если время не делится, фиксируем принудительно началом операции
			double elapsed = ( now - opTime ).TotalMilliseconds;
			result = elapsed > timeout || elapsed < 0;
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "IsTimeOver for DateTime" );
		}

		if ( result ) opTime = now;
		return result;
	}

	public static bool IsWindows8Point1()
	{
		// Checks only for NT version 6.2 as reported by Environment.OSVersion.
		return Environment.OSVersion.Platform == PlatformID.Win32NT &&
				Environment.OSVersion.Version.Major == 6 &&
				Environment.OSVersion.Version.Minor == 2;
	}

	public static void SleepSafely( int milliseconds )
	{
		try
		{
			// An interrupt ends the sleep early without an exception, so a caller cannot tell a
			// full sleep from an interrupted one.
			Thread.Sleep( milliseconds );
		}
		catch ( ThreadInterruptedException )
		{
		}
	}

	public static void AbortThread( Thread thread )
	{
		if ( thread != null && thread.IsAlive )
		{
			// Interrupt first wakes a thread blocked in Sleep, Wait or Join so the abort can reach
			// it.
			thread.Interrupt();
			thread.Abort();
		}
	}

	public static bool JoinThreadSafely( Thread thread, int timeout )
	{
		if ( thread != null && thread.IsAlive )
		{
			try
			{
				// True when the thread ended within timeout milliseconds and false otherwise; a
				// null or finished thread, or an interrupt of the waiting thread, also ends in
				// true.
				return thread.Join( timeout );
			}
			catch ( ThreadInterruptedException )
			{
			}
		}

		return true;
	}


	public static int DefaultWaitTimeout
	{
		get { return WaitTimeoutMs; }
	}

	public static byte[] ReadAllBytes( string path )
	{
		// FileShare.ReadWrite lets this open a file another process is still writing.
		using ( Stream source = new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
		{
			// The buffer is sized once from the length at open time; bytes appended later are not
			// read, and a short file still returns the full-size buffer.
			var bufferSize = (int) source.Length;
			var buffer = new byte[ bufferSize ];
			var offset = 0;
			int result;
			while ( ( result = source.Read( buffer, offset, bufferSize - offset ) ) > 0 )
				offset += result;
			return buffer;
		}
	}

	/// <summary>
	/// Best effort: each failure sets the result to false but the walk keeps going, and the final
	/// recursive Directory.Delete removes whatever is left; a missing path gives false.
	/// </summary>
	public static bool DeleteDirectoryRecursive( string sPath )
	{
		bool result = true;

		try
		{
			foreach ( string file in Directory.GetFiles( sPath ) )
			{
				try
				{
					File.Delete( file );
				}
				catch ( Exception ) { result = false; }
			}
		}
		catch ( Exception ) { result = false; }

		try
		{
			foreach ( string directory in Directory.GetDirectories( sPath ) )
			{
				try
				{
					if ( !DeleteDirectoryRecursive( directory ) )
						result = false;
				}
				catch ( Exception ) { result = false; }
			}
		}
		catch ( Exception ) { result = false; }

		try
		{
			Directory.Delete( sPath, true );
		}
		catch ( Exception ) { result = false; }

		return result;
	}

	/// <summary>
	/// Overwrites files that already exist at the destination, creates missing folders, and keeps
	/// copying after a failed item, logging each error and returning false at the end.
	/// </summary>
	public static bool CopyDirectoryRecursive( string sourcePath, string destPath )
	{
		bool result = true;

		try
		{
			var sourceDirInfo = new DirectoryInfo( sourcePath );
			var destDirInfo = new DirectoryInfo( destPath );

			if ( !Directory.Exists( destPath ) )
				Directory.CreateDirectory( destDirInfo.FullName );

			foreach ( string sourceFile in Directory.GetFiles( sourcePath ) )
			{
				try
				{
					File.Copy( sourceFile, Path.Combine( destPath, Path.GetFileName( sourceFile ) ), true );
				}
				catch ( Exception ex )
				{
					LogHost.LogException( ex, "" );
					result = false;
				}
			}

			foreach ( DirectoryInfo subdir in sourceDirInfo.GetDirectories() )
			{
				try
				{
					var temppath = destDirInfo.CreateSubdirectory( subdir.Name );
					if ( !CopyDirectoryRecursive( subdir.FullName, temppath.FullName ) )
						result = false;
				}
				catch ( Exception ex )
				{
					LogHost.LogException( ex, "" );
					result = false;
				}
			}

		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
			result = false;
		}

		return result;
	}

	public static bool RunProcess( string filename, string arguments, bool waitForExit, int timeout )
	{
		try
		{
			using ( var process = new Process() )
			{
				process.StartInfo.FileName = filename;
				process.StartInfo.Arguments = arguments;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardError = true;
				process.EnableRaisingEvents = false;
				process.StartInfo.CreateNoWindow = true;

				process.Start();

				// Without waiting, the using block disposes only the Process object; the started
				// child keeps running.
				if ( !waitForExit )
					return true;

				// Output and error are read asynchronously and dropped, so the child cannot block
				// on a full pipe while this waits.
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();

				// The child's exit code is never checked, so true means only that it ended within
				// timeout milliseconds; on timeout it is killed and given up to WaitTimeoutMs to
				// end, then false is returned.
				if ( !process.WaitForExit( timeout ) )
				{
					process.Kill();
					process.WaitForExit( WaitTimeoutMs );
				}
				else
					return true;

				return false;
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, String.Format( "Ошибка при запуске программы ({0} {1})", filename, arguments ) );
			return false;
		}
	}

	public static bool RunProcessWithOutput( string filename, string arguments, int timeout, out string result )
	{
		result = "";

		try
		{
			using ( var process = new Process() )
			{
				process.StartInfo.FileName = filename;
				process.StartInfo.Arguments = arguments;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardError = true;
				process.EnableRaisingEvents = false;
				process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
				process.StartInfo.CreateNoWindow = true;

				process.Start();

				// Standard output is read as UTF-8 in the background while standard error is
				// drained and dropped, so neither pipe can fill and stall the child.
				var output = process.StandardOutput.ReadToEndAsync();
				process.BeginErrorReadLine();

				if ( !process.WaitForExit( timeout ) )
				{
					process.Kill();
					process.WaitForExit( WaitTimeoutMs );
				}
				else
				{
					// Result blocks until the child closes standard output; result stays empty on
					// timeout or error.
					result = output.Result;
					return true;
				}

				return false;
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, String.Format( "Ошибка при запуске программы и чтении результата ({0} {1})", filename, arguments ) );
			return false;
		}
	}

	public static long GetDirectorySize( string directory, bool recursive = true )
	{
		try
		{
			// A missing directory gives 0; files and subfolders that fail are logged and skipped,
			// so the total can be lower than the real size.
			if ( !Directory.Exists( directory ) )
				return 0;

			long size = 0;
			var dir = new DirectoryInfo( directory );
			FileInfo[] fis = dir.GetFiles();
			foreach( FileInfo fi in fis )
			{
				try
				{
					size += fi.Length;
				}
				catch ( Exception ex )
				{
					LogHost.LogException( ex, "" );
				}
			}

			if ( !recursive )
				return size;

			DirectoryInfo[] dis = dir.GetDirectories();
			foreach ( DirectoryInfo di in dis )
			{
				try
				{
					size += GetDirectorySize( Path.Combine( directory, di.Name ), true );
				}
				catch (Exception ex)
				{
					LogHost.LogException( ex, "" );
				}
			}
			return size;
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
			return 0;
		}
	}

	/// <summary>
	/// Left and top are raised to the minimum while width and height are kept, then the size is cut
	/// so the far edges stay within the maximum; the rectangle is never moved back from the max
	/// side.
	/// </summary>
	public static Rect ClampRect( Rect rect, double min_x, double min_y, double max_x, double max_y )
	{
		double new_x = rect.Left;
		double new_y = rect.Top;
		double new_width = rect.Width;
		double new_height = rect.Height;

		if ( rect.Left < min_x ) { new_x = min_x; }

		if ( rect.Top < min_y ) { new_y = min_y; }

		// For (-0.2, 0.5, 0.5, 0.8) against the unit square: x becomes 0, width stays 0.5, and
		// height drops to 0.5 because 0.5 + 0.8 exceeds 1; a size never goes below 0.
		if ( new_x + new_width > max_x ) { new_width = Math.Max( 0.0, max_x - new_x ); }

		if ( new_y + new_height > max_y ) { new_height = Math.Max( 0.0, max_y - new_y ); }

		return new Rect( new_x, new_y, new_width, new_height );
	}

	public static Rect ClampRectToUnit( Rect rect )
	{
		return ClampRect( rect, 0.0, 0.0, 1.0, 1.0 );
	}

	public static int CompareGuids( Guid g1, Guid g2 )
	{
		// ToByteArray stores the first three GUID fields little-endian, so this ordering differs
		// from comparing the GUID strings.
		byte[] bytes1 = g1.ToByteArray();
		byte[] bytes2 = g2.ToByteArray();

		for ( int i = 0; i < bytes1.Length; i++ )
		{
			if ( bytes1[ i ] > bytes2[ i ] ) return 1;
			else if ( bytes1[ i ] < bytes2[ i ] ) return -1;
		}
		return 0;
	}

	public static bool IsStringDifferent( string str1, string str2, bool ignoreCase = true )
	{
		// Null and empty count as the same text: (null, "") and ("abc", "ABC") with ignoreCase
		// both give false.
		if ( String.Compare( str1, str2, ignoreCase ) != 0 )
		if ( !String.IsNullOrEmpty( str1 ) || !String.IsNullOrEmpty( str2 ) )
			return true;

		return false;
	}

	public static string NormalizePath( string path )
	{
		// Trim end separator
		if ( path == null || path.Length < 1 )
			return path;

		// ToUpper follows the current culture; the path is not resolved, so "c:\data\" becomes
		// "C:\DATA" but a relative and an absolute path stay different.
		path = path.ToUpper();
		int len = path.Length;
		// Only one trailing DirectorySeparatorChar is removed; the alternate separator is left as
		// it is.
		if ( path.LastIndexOf( Path.DirectorySeparatorChar ) + 1 == len )
			return path.Substring( 0, len - 1 );

		return path;
	}

	public static bool IsSamePath( string path1, string path2 )
	{
		return NormalizePath( path1 ) == NormalizePath( path2 );
	}

	public static bool AlwaysValid( string lastLogonUserName )
	{
		return true;
	}

	/// <summary>
	/// Makes a deep copy through BinaryFormatter, so every object in the graph must be
	/// serializable.
	/// </summary>
	public static object CloneBySerialization( object source )
	{
		object obj = null;
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		using ( var stream = new MemoryStream() ) 
		{
			binaryFormatter.Serialize( stream, source );
			// The stream must be rewound, since Deserialize reads from the current position, which
			// is the end after Serialize.
			stream.Position = 0;
			obj = binaryFormatter.Deserialize( stream );
		}
		return obj;
	}

	public static T Clone<T>( T source )
	{
		return (T)CloneBySerialization( source );
	}

	public static bool AreEqualBySerializedBytes( object o1, object o2 )
	{
		// Unlike AreSerializedEqual, nulls are handled here: two nulls are equal, one null is not,
		// and serializer errors reach the caller without being logged.
		if ( o1 == null && o2 == null ) return true;

		if ( o1 == null || o2 == null )	return false;
	
		var binaryFormatter = new BinaryFormatter();
			
		using ( var stream1 = new MemoryStream() )
		using ( var stream2 = new MemoryStream() ) {

			binaryFormatter.Serialize( stream1, o1 );
			stream1.Position = 0;
			byte[] bytes1 = stream1.ToArray();

			binaryFormatter.Serialize( stream2, o2 );
			stream2.Position = 0;
			byte[] bytes2 = stream2.ToArray();

			if ( bytes1.Length == bytes2.Length )
				return !bytes1.Where( ( t, i ) => t != bytes2[ i ] ).Any();
		}

		return false;
	}

	public static void SaveServerProblem( ServerProblems serverProblems )
	{
		if ( !ServerFacade.HasServer )
			return;

		// The value goes through TransactionalFile as the decimal text of its Int64 value in the
		// invariant culture; with no server nothing is written and errors are only logged.
		string tempFile = AppPaths.ServerProblemFilePath;
		try
		{
			byte[] data = Encoding.UTF8.GetBytes( Convert.ToInt64( serverProblems ).ToString( CultureInfo.InvariantCulture ) );
			TransactionalFile.Write( tempFile, data );
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
		}
	}

	public static ServerProblems LoadServerProblem()
	{
		if ( !ServerFacade.HasServer )
			return ServerProblems.NoProblem;

		string tempFile = AppPaths.ServerProblemFilePath;
		try
		{
			// A missing file, a parse error or no server all read as NoProblem.
			if ( TransactionalFile.Exists( tempFile ) )
			{
				string text = Encoding.UTF8.GetString( TransactionalFile.Read( tempFile ) );
				long value = long.Parse( text, CultureInfo.InvariantCulture );
				return (ServerProblems)Enum.ToObject( typeof( ServerProblems ), value );
			}

			return ServerProblems.NoProblem;
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
			return ServerProblems.NoProblem;
		}
		finally
		{
			try
			{
				// Once past the server check, the file is deleted on every path, so a saved value
				// is read by one load only.
				TransactionalFile.Delete( tempFile );
			}
			catch ( Exception ex )
			{
				LogHost.LogException( ex, "" );
			}
		}
	}

	public static string ToBase64( byte[] inputBytes )
	{
		// ToBase64Transform takes 3-byte input blocks and writes 4-character blocks: 7 bytes give
		// two full blocks, 8 characters, then a final 1-byte block padded to 4, so 12 characters
		// in all.
		var transform = new ToBase64Transform();
		var oByteArray = new byte[ transform.OutputBlockSize ];
		var ms = new MemoryStream();
		int len = 0;
		for ( int i = 0; i < inputBytes.Length / transform.InputBlockSize; i++ )
		{
			len += transform.InputBlockSize;
			transform.TransformBlock( inputBytes, i * transform.InputBlockSize, transform.InputBlockSize, oByteArray, 0 );
			ms.Write( oByteArray, 0, transform.OutputBlockSize );
		}
		// The final block carries the 0 to 2 leftover bytes and adds the '=' padding; empty input
		// yields an empty string.
		oByteArray = transform.TransformFinalBlock( inputBytes, len, inputBytes.Length - len );
		ms.Write( oByteArray, 0, oByteArray.Length );
		string result = Encoding.ASCII.GetString( ms.ToArray() );
		ms.Close();
		return result;
	}

	public static string ToBase64( string str )
	{
		return ToBase64( Encoding.UTF8.GetBytes( str ) );
	}

	public static string FromBase64Utf8( string base64str )
	{
		// Invalid Base64 text throws FormatException to the caller; nothing is caught here.
		byte[] bytes = Convert.FromBase64String( base64str );

		return Encoding.UTF8.GetString( bytes );
	}

	public static string EncodeCredentials( string userName, string password )
	{
		// Joins the two values as "name:password" in UTF-8 and Base64-encodes them, the shape HTTP
		// Basic authentication uses.
		return ToBase64( String.Format( "{0}:{1}", userName, password ) );
	}

	public static bool IsValidIdentifier( string text )
	{
		// Validate if the text contains only letters, digits, '_', '-', '.' or ' ' spaces.
		foreach ( var c in text )
		{
			// Char.IsLetter and Char.IsDigit accept any Unicode letter or digit, not only Latin
			// ones; an empty string passes.
			if ( !Char.IsLetter( c ) &&
				c != '_' && !Char.IsDigit( c ) &&
				c != '-' && c != '.' && c != ' ' )
				return false;
		}
		return true;
	}

	public static bool EnableUnsafeHeaderParsing()
	{
		try 
		{
			Assembly asm = Assembly.GetAssembly( typeof( SettingsSection ) );
			if ( asm == null )
				return false;
			// Reaches the internal settings type by name through reflection; if the type, its
			// Section property or the field is not found, false is returned without an exception.
			Type type = asm.GetType( "System.Net.Configuration.SettingsSectionInternal" );

			if ( type == null )
				return false;

			object section = type.InvokeMember( "Section", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[] { } );

			if ( section == null )
				return false;

			FieldInfo field = type.GetField( "useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance );

			if ( field == null )
				return false;

			// Sets the same internal flag as the httpWebRequest useUnsafeHeaderParsing
			// configuration setting, which relaxes how HttpWebRequest parses response headers.
			field.SetValue( section, true );

			return true;
		} 
		catch ( Exception ex ) 
           {
			LogHost.LogException( ex, "" );
			return false;
		}
	}

	/// <summary>
	/// The factory runs once even under concurrent access; the queue gets its Enqueue call before
	/// any caller sees it, and an exception thrown here is cached and rethrown on every later
	/// access.
	/// </summary>
	private static readonly Lazy< IAsyncWorkQueue > activeConfigurator =
			new Lazy< IAsyncWorkQueue >(
					() =>
					{
						IAsyncWorkQueue tmp = PlatformServices.GetWorkQueueFactory().CreateWorkQueue();
						tmp.Enqueue();
						return tmp;
					},
			true );

	public static IAsyncWorkQueue ActiveConfigurator
	{
		get { return activeConfigurator.Value; }
	}

	/// <summary>
	/// A null service is cached like any other value, so once it was missing every later access
	/// keeps throwing.
	/// </summary>
	private static readonly Lazy< IServerFacade > platformServices =
			new Lazy< IServerFacade >(
					() => ApplicationHost.PluginManager.GetService<IServerFacade>(),
			true );
	public static IServerFacade PlatformServices
	{
		get
		{
			var tmp = platformServices.Value;

			if ( tmp == null )
				throw new InvalidOperationException( "Не загружена реализация IPlatformServicesProvider" );

			return tmp;
		}
	}

	public static bool IsCheckPending;
	public static bool IsReportPending;
	public static bool IsConfiguratorRunning;

	/// <summary>
	/// Guards isRestarting so that only one RestartApplication call goes on to launch a new
	/// process.
	/// </summary>
	private static readonly object restartLock = new object();
	/// <summary>
	/// ставим на паузу все активные операции
	/// </summary>
	public static bool IsBusy = false;


	static bool isRestarting;

	public static int FindBytes( byte[] Array, byte[] Substring, int startIdx, int cnt )
	{
		// The window starting at startIdx and cnt bytes long must hold the pattern and fit inside
		// Array, otherwise -1 is returned.
		if ( cnt < Substring.Length || cnt + startIdx > Array.Length ) return -1; //Отказ.

		int maxIndex = cnt + startIdx;
		int lastPossibleByteCheck = maxIndex - Substring.Length;

		// Plain scan: returns the absolute index of the first match starting in the window; in
		// {0,0,1,0,0,0,1} the pattern {0,0,1} with startIdx 1 and cnt 6 is found at 4.
		for ( int i = startIdx; i < maxIndex; i++ )
		{
			// lastPossibleByteCheck stops a match from starting where the pattern would run past
			// the window end.
			if ( Substring[0] == Array[i] && i <=lastPossibleByteCheck )
			{
				if ( Substring.Length == 1 ) return i;

				int SearchSubstringIndex = 1;
				for ( int j = 1; j < Substring.Length; j++ )
				{
					if ( Substring[j] != Array[i + SearchSubstringIndex] )
						break;

					SearchSubstringIndex++;
					if ( SearchSubstringIndex == Substring.Length ) return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Knuth-Morris-Pratt search over the whole array; it returns the first match, so {1,2,1,2,3}
	/// in {1,2,1,2,1,2,3} gives 2, and an empty array or pattern gives -1.
	/// </summary>
	public static int IndexOfPattern( byte[] searched_array, byte[] substring )
	{
		int M = searched_array.Length;
		int N = substring.Length;

		// no pattern or text
		if ( M == 0 || N == 0 )
			return -1;

		int[] next = BuildFailureTable( substring );

		int i = 0, j = 0;
		while ( i < M )
		{
			// A mismatch moves j back through the failure table instead of backing up i; j
			// reaching -1 means no prefix fits and the next text byte starts afresh.
			while ( j >= 0 && substring[ j ] != searched_array[ i ] )
				j = next[ j ];

			i++; j++;

			if ( j == N )
				return i - j;
		}

		// pattern not found
		return -1;
	}

	/// <summary>
	/// next[k] is where matching resumes in the pattern after a mismatch at k, and -1 means move on
	/// in the text; for {1,1,2} the table is {-1,-1,1}.
	/// </summary>
	private static int[] BuildFailureTable( byte[] searched_array )
	{
		const int START = 0;

		int N = searched_array.Length;
		var next = new int[ N ];

		int pos = START;     // the current position of the substring
		int cnd = -1;   // zero-based index in substring of next best partial match

		next[ 0 ] = -1;

		while ( pos < N - 1 )
		{
			while ( cnd >= 0 && searched_array[ cnd ] != searched_array[ pos ] )
				cnd = next[ cnd ];

			pos++; cnd++;

			// When the bytes at pos and cnd are equal, resuming at cnd would compare the same byte
			// that just failed, so the entry inherits next[cnd] instead.
			if ( searched_array[ pos ] == searched_array[ cnd ] )
				next[ pos ] = next[ cnd ];
			else
				next[ pos ] = cnd;
		}

		return next;
	}

	public static string GetAddressPart( string addrPoint, AddrPointPart desired, string defValue )
	{
		// Everything from the first '@' on is dropped before matching.
		int identifierPos = addrPoint.IndexOf( "@", StringComparison.InvariantCultureIgnoreCase );
		if ( identifierPos != -1 )
			addrPoint = addrPoint.Substring( 0, identifierPos );

		// Groups: ip is a bracketed form ending in ']', text ending in a comma, or a run without
		// ':', '/' or '%'; then an optional port, a path starting with '/', and keys after '%'.
		// For "cam:554/live%k=1" this gives "cam", "554", "/live" and "k=1".
		var addrPointReg = new Regex( @"(?<ip>(.+?(?=:|])[]])|[^:]*,|([^:/%]+)):?(?<port>[:\d+]+)?(?<path>/[^%]+)?%?(?<keys>.+)?" );
		Match match = addrPointReg.Match( addrPoint );

		string result;
		switch ( desired )
		{
			case AddrPointPart.IpAddress:
				result = match.Groups[ "ip" ].Value;
				break;
			case AddrPointPart.Port:
				result = match.Groups[ "port" ].Value;
				break;
			case AddrPointPart.MediaPath:
				result = match.Groups[ "path" ].Value;
				break;
			case AddrPointPart.KeyOption:
				result = match.Groups[ "keys" ].Value;
				break;
			default:
				throw new ArgumentOutOfRangeException( "desiredAddressPart", desired, null );
		}

		// A group that did not take part in the match is empty, so defValue stands in for it.
		return !String.IsNullOrEmpty( result ) ? result : defValue;
	}

	public static string ExtractValueBetween( string str, string key, char[] startChar, char[] endChar )
	{
		const string EMPTY_VALUE = "";

		// Scans each non-empty line in turn and returns the value from the first line that yields
		// a non-empty value.
		string[] strs = str.Split( new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries );

		int startCharIndex = 0;
		int endCharIndex = 0;
		foreach ( var line in strs )
		{
			// Both sides are upper-cased, so the key matches regardless of case.
			startCharIndex = line.ToUpper().IndexOf( key.ToUpper(), StringComparison.Ordinal );
			if ( startCharIndex != -1 )
			{
				startCharIndex = line.IndexOfAny( startChar, startCharIndex );

				if ( startCharIndex != -1 )
				{
					if ( startCharIndex < line.Length - 1 )
					{
						// For the line "Name = "cam1"", key "name" and '"' as both delimiters, the
						// start quote is at 7, the end quote at 12, and "cam1" is returned.
						endCharIndex = line.IndexOfAny( endChar, startCharIndex + 1 );

						if ( endCharIndex == -1 )
						{
							// With no closing character the value runs to the end of the line.
							endCharIndex = line.Length - 1;

							if ( endCharIndex - startCharIndex > 0 )
								return line.Substring( startCharIndex + 1, endCharIndex - startCharIndex );
						}
						else if ( endCharIndex - startCharIndex - 1 > 0 )
							return line.Substring( startCharIndex + 1, endCharIndex - startCharIndex - 1 );
					}
				}
			}
		}
		return EMPTY_VALUE;
	}

	public static string AppendPathSegment( string uri, string metadataName )
	{
		string result = null;

		// The segment goes before the query string: "svc/api?x=1" with "meta" becomes
		// "svc/api/meta?x=1", and without a query "svc/api" becomes "svc/api/meta".
		if ( uri.Contains( "?" ) )
		{
			var questionIndex = uri.IndexOf( "?", StringComparison.Ordinal );

			var firstPart = uri.Substring( 0, questionIndex );
			var lastPart = uri.Substring( questionIndex, uri.Length - questionIndex );
			result = firstPart + "/" + metadataName + lastPart;
		}
		else
			result = uri + "/" + metadataName;

		return result;
	}

	#region VideoFormat

	public static byte[] GetFrameStartBytes( Gardalor.Config.VideoStreamFormats vsf )
	{
		// A fresh array is built on every call, so a caller may change it; any other format gives
		// null, which callers must check.
		switch ( vsf )
		{
			case Gardalor.Config.VideoStreamFormats.MJPEG:
				return new byte[] { 0xFF, 0xD8 };
			case Gardalor.Config.VideoStreamFormats.MPEG4:
				return new byte[] { 0x0, 0x0, 0x1 };
			case Gardalor.Config.VideoStreamFormats.H264:
				return new byte[] { 0x0, 0x0, 0x0, 0x1 };
			default:
				return null;
		}
	}

	#endregion

	#region Methods

	public static bool ArraysEqual( byte[] arr1, byte[] arr2 )
	{
		// Either array null gives false, even when both are null.
		if ( arr1 == null || arr2 == null )
			return false;

		if ( arr1.Length != arr2.Length )
			return false;

		for ( int i = arr1.Length, j = 0; j < i; j++ )
		{
			if ( arr1[ j ] != arr2[ j ] )
				return false;
		}

		return true;
	}

	public static bool ArraySegmentsEqual( byte[] arr1, int idx1, int len1, byte[] arr2, int idx2, int len2 )
	{
		// The bounds check is written as len > Length - idx so no idx + len sum can overflow:
		// length 10, idx 8 and len 3 gives 3 > 2 and false.
		if ( arr1 == null || arr2 == null ||
			len1 > arr1.Length - idx1 || len2 > arr2.Length - idx2 ) // overflow
			return false;

		if ( len1 != len2 )
			return false;

		for ( int j = 0; j < len1; j++ )
		{
			if ( arr1[ j + idx1 ] != arr2[ j + idx2 ] )
				return false;
		}

		return true;
	}

	public static bool IsAllZero( byte[] arraySrc )
	{
		// A null or empty array counts as all zero.
		if ( arraySrc == null || arraySrc.Length == 0 )
			return true;

		foreach ( var val in arraySrc )
			if ( val != 0 )
				return false;

		return true;
	}

	#endregion

	public static bool IsSameHost( string addrPoint1, string addrPoint2 )
	{
		// Falls back to the whole string when no ip part is found; the comparison is ordinal and
		// case-sensitive.
		string addr1 = GetAddressPart( addrPoint1, AddrPointPart.IpAddress, addrPoint1 );
		string addr2 = GetAddressPart( addrPoint2, AddrPointPart.IpAddress, addrPoint2 );

		return addr1.Equals( addr2 );
	}

	public static string GetFieldDescription( Type type, string field )
	{
		// field must name a public instance or static field of type, such as an enum member; the
		// name itself is returned when it carries no DescriptionAttribute.
		object[] attributes = type.GetField(field).GetCustomAttributes(typeof(DescriptionAttribute),false);
		if (attributes.Length>0)
			field = ((DescriptionAttribute)attributes[0]).Description;

		return field;
	}

	public static void WriteFileSegment( string directory, int fileNumb, string ext, byte[] buffer, int index, int count )
	{
		if ( !Directory.Exists( directory ) )
			Directory.CreateDirectory( directory );

		// The file name is the number with ext appended as given, so ".bin" and 5 give "5.bin"; an
		// existing file is overwritten.
		using ( var fs = new FileStream( Path.Combine( directory, fileNumb.ToString() ) + ext, FileMode.Create ) )
		{
			fs.Write( buffer, index, count );
		}
	}

	public static bool TryWriteFile( string fullPath, byte[] data )
	{
		try
		{
			if ( !Directory.Exists( Path.GetDirectoryName( fullPath ) ) )
				Directory.CreateDirectory( Path.GetDirectoryName( fullPath ) );

			// FileMode.Create truncates an existing file; any error is logged and reported as
			// false.
			using ( var fs = new FileStream( fullPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite ) )
			{
				fs.Write( data, 0, data.Length );
				return true;
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
			return false;
		}
	}

	public static void AppendBytes( string fullPath, byte[] data )
	{
		try
		{
			if ( !Directory.Exists( Path.GetDirectoryName( fullPath ) ) )
				Directory.CreateDirectory( Path.GetDirectoryName( fullPath ) );

			// FileMode.Append creates the file when missing; errors are logged and swallowed, so
			// callers get no signal of failure.
			using ( var fs = new FileStream( fullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite ) )
			{
				fs.Write( data, 0, data.Length );
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
		}
	}

	public static void AppendLine( string fullPath, string text )
	{
		try
		{
			if ( !Directory.Exists( Path.GetDirectoryName( fullPath ) ) )
				Directory.CreateDirectory( Path.GetDirectoryName( fullPath ) );

			// Disposing the StreamWriter flushes the line before the stream closes; text is
			// written as UTF-8 followed by Environment.NewLine.
			using ( var fs = new FileStream( fullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite ) )
			using ( var sw = new StreamWriter( fs ) )
				sw.WriteLine( text );
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
		}
	}

	public static byte[] TryReadFile( string fullPath )
	{
		try
		{
			using ( var fs = new FileStream( fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
			{
				var data = new byte[ fs.Length ];
				// An empty file reads 0 bytes and so returns null, the same value as a failed
				// read.
				return fs.Read( data, 0, (int)fs.Length ) > 0 ? data : null;
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "" );
			return null;
		}
	}

	public static void Shuffle<T>( IList<T> list )
	{
		var rnd = new Random();
		int n = list.Count;
		// Fisher-Yates shuffle from the end: each position n is swapped with a random index from 0
		// to n inclusive.
		while ( n > 1 )
		{
			n--;
			int k = rnd.Next( n + 1 );
			T value = list[ k ];
			list[ k ] = list[ n ];
			list[ n ] = value;
		}
	}

	public static int NextPowerOfTwo( int v )
	{
		// Decrementing first keeps exact powers unchanged: 16 becomes 15, the shifts fill it to
		// 15, and the increment gives 16, while 17 fills to 31 and gives 32; 0 gives 0.
		v--;
		v |= v >> 1;
		v |= v >> 2;
		v |= v >> 4;
		v |= v >> 8;
		v |= v >> 16;
		v++;

		return v;
	}

	public static unsafe void ZeroMemory( IntPtr dst, int size )
	{
		// Writes size zero bytes starting at dst; the caller must own at least that many bytes
		// there, and size 0 writes nothing.
		byte* bDst = (byte*)dst;

		while ( size-- != 0 )
		{
			*bDst++ = 0;
		}
	}

	public static bool IsMacroscopHost
	{
		get
		{
			// True only when the lowercased executable name holds the second substring starting
			// one character after the first, so the two overlap as one run.
			var s_macro_inx = AppEnvironment.ExecutableName.ToLowerInvariant().IndexOf( "macrosco", StringComparison.Ordinal );
			var s_scopm_inx = AppEnvironment.ExecutableName.ToLowerInvariant().IndexOf( "acroscop", StringComparison.Ordinal );

			return ( s_macro_inx >= 0 ) && ( s_scopm_inx >= 0 ) && ( s_scopm_inx - s_macro_inx == 1 );
		}
	}

	public static TimeSpan LongTimeout
	{
		get
		{
			// 10,000 hours, about 417 days, a finite span that still fits where a TimeSpan timeout
			// is required.
			return TimeSpan.FromHours( 10000 );
		}
	}
	
	public static void RestartApplication( bool isLaunchWithoutIcon = false )
	{
		lock ( restartLock )
		{
			// The flag is checked and set under one lock, so a second caller returns here without
			// starting another process.
			if ( isRestarting ) 
				return;
			isRestarting = true;
		}

#region разбираем повторный запуск клиента с новыми аргументами
		var args = SessionManager.CurrentServer;

		string userType = CommandLineArgs.GetUserTypeString( args.Credentials );
		string userName = args.Credentials.UserName;
		string userPass = CommandLineArgs.GetUserPasswordString( args.Credentials );
		string host = args.Host;
		int port = args.Port;

		var arguments = string.Format( "-s {0} -port {1} -usertype {2}", host, port, userType );
		// Embedded quotes are escaped with a backslash so the name stays one argument; a null name
		// gives an empty quoted value.
		arguments += string.Format( " -u \"{0}\" ", userName == null ? null : userName.Replace( "\"", "\\\"" ) );
		if ( userPass != "" )
			arguments += string.Format( " -ph {0}", userPass );
		if ( UseNoSplash )
		{
			// The monitor index is passed only when splash is off and the restart keeps its icon.
			if ( !isLaunchWithoutIcon )
				arguments += string.Format( " -mon {0}", MonitorIndex );

			arguments += " -nosplash";
		}

#endregion // разбираем повторный запуск клиента с новыми аргументами

		Process.Start( AppEnvironment.ExecutablePath, arguments ); // запускаем новый процесс клиента
		// CollectAndExit ends this process, so nothing after this call runs.
		CollectAndExit( 0 );
	}

	public static byte[] SerializeToBytes( object source )
	{
	    try
	    {
              var bf = new BinaryFormatter();

              // Serialize object data.
              using ( var ms = new MemoryStream() )
              {
                   bf.Serialize( ms, source );
                   return ms.ToArray();
              }		        		    
	    }
           catch ( ThreadAbortException )
           {
               // ThreadAbortException is rethrown on its own so an abort is never logged as a
               // serialization error; any other error is logged and gives null.
               throw;
           }
	    catch ( Exception ex )
	    {
	        LogHost.LogException( ex, string.Empty );
	    }

	    return null;
	}

       public static string SerializeToBase64( object source )
       {
           try
           {
               byte[] bytes = SerializeToBytes( source );
               // Null from SerializeToBytes passes through as null rather than an empty string.
               return bytes != null ? Convert.ToBase64String( bytes ) : null;
           }
           catch ( ThreadAbortException )
           {
               throw;
           }
           catch ( Exception ex )
           {
               LogHost.LogException( ex, string.Empty );
           }

           return null;
       }

       public static object DeserializeFromBase64( string base64Source )
       {
           try
           {
               // Invalid Base64 throws FormatException here, which is logged and turned into null.
               return DeserializeFromBytes( Convert.FromBase64String( base64Source ) );
           }
           catch ( ThreadAbortException )
           {
               throw;
           }
           catch ( Exception ex )
           {
               LogHost.LogException( ex, string.Empty );
           }

           return null;
       }

	public static object DeserializeFromBytes( byte[] source )
	{
		try
		{
			var bf = new BinaryFormatter();

			// Deserialize object data.
			using ( var ms = new MemoryStream( source ) )
			{
				// A null source makes the MemoryStream constructor throw ArgumentNullException,
				// which the general catch logs and turns into null.
				return bf.Deserialize( ms );
			}
		}
		catch ( ThreadAbortException )
		{
			throw;
		}
           catch ( Exception ex )
		{
			LogHost.LogException( ex, string.Empty );
		}

		return null;
	}

	public static object DeserializeFromStream( MemoryStream source )
	{
		try
		{
			// Reads from the stream's current position and leaves it after the object, so repeated
			// calls read objects one after another; the caller keeps ownership of the stream.
			var bf = new BinaryFormatter();

			// Deserialize object data.
			return bf.Deserialize( source );
		}
		catch ( ThreadAbortException )
		{
			throw;
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, string.Empty );
		}

		return null;
	}

	public static Thread CreateNamedThread( string name, ThreadStart handler )
	{
		// Background threads do not keep the process alive; the caller still has to call Start.
		return new Thread( handler, ThreadStackSize ) { Name = name, IsBackground = true };
	}

	public static bool AreEqualBySerializedBytesStrict( object o1, object o2 )
	{
           // Same byte-for-byte test as AreSerializedEqual with its own log text; null handling is
           // left to BinaryFormatter and errors are rethrown.
           try
           {
               byte[] bytes1;
               using ( var stream = new MemoryStream() ) {
                   var formatter = new BinaryFormatter();
                   formatter.Serialize( stream, o1 );
                   bytes1 = stream.ToArray();
               }

               byte[] bytes2;
               using ( var stream = new MemoryStream() ) {
                   var formatter = new BinaryFormatter();
                   formatter.Serialize( stream, o2 );
                   bytes2 = stream.ToArray();
               }

               if ( bytes1.Length != bytes2.Length )
                   return false;

               for ( int i = 0; i < bytes1.Length; i++ )
                   if ( bytes1[ i ] != bytes2[ i ] )
                       return false;

               return true;
           }
           catch ( Exception ex )
           {
               LogHost.LogException( ex, "Ошибка при сравнении объектов. sdh42543lj" );
               throw;
           }
	}

	public static void CollectAndExit( int exitCode )
	{
		try
		{
			// A forced collection of every generation queues unreachable objects for finalization
			// before the wait below.
			GC.Collect( GC.MaxGeneration, GCCollectionMode.Forced );

			if ( Dispatcher.CurrentDispatcher == null )
			{
				GC.WaitForPendingFinalizers();
			}
			else if ( Dispatcher.CurrentDispatcher.Thread == Thread.CurrentThread ) // перебрасываем WaitForPendingFinalizers на New Thread
			{
				// The wait runs on a helper thread while this dispatcher thread keeps pumping
				// messages with DoEvents.
				var thread1 = new Thread( GC.WaitForPendingFinalizers ) { IsBackground = true };
				thread1.Start();

				int attemptCount = 0;
				while ( thread1.IsAlive )
				{
					// 500 iterations with a 20 ms sleep each is at least 10 seconds of sleeping;
					// the exception thrown then is logged and the finally block still ends the
					// process.
					if ( attemptCount == 10 * 50 ) // отработает ~ за 5-10 секунд (если cpu не cильно загружин)
						throw new Exception( "Не удалось дождаться окончания сборки мусора" );

					Gardalor.Util.DispatcherHelper.DoEvents();
					Thread.Sleep( 20 ); // если cpu еще и загружин, тогда может отработать за 2-3 минуты
					attemptCount++;
				}
			}
			else
			{
				GC.WaitForPendingFinalizers();
			}
		}
		catch ( Exception ex )
		{
			LogHost.LogException( ex, "duyhrt75y5" );
		}
		finally
		{
			try
			{
				// An interactive process is killed outright, which ignores exitCode; otherwise
				// Environment.Exit reports exitCode.
				if ( Environment.UserInteractive )
				{
					Process.GetCurrentProcess().Kill();
				}
				else
				{
					Environment.Exit( exitCode );
				}
			}
			catch ( Exception ) { }
		}
	}

	/// <summary>
	/// Структура, представляющая собой платформо-независимый аналог ArraySegment
	/// ArraySegment из-за типов обеъявленных в ArraySegment.dll и в Common
	/// приходит к ошибке при обращении к нему, т.к. тип определен в разных сборках
	/// </summary>
	public struct ByteSegment
	{
		/// <summary>Массив в котором хранится сегмент</summary>
		public byte[] Array;

		/// <summary>Смещение в массиве</summary>
		public int Offset;

		/// <summary>Размер сегмента</summary>
		public int Count;

		/// <summary>
		/// Stores the arguments as given; nothing checks that index and count lie within the array.
		/// </summary>
		public ByteSegment(byte[] array, int index, int count)
		{
			Array = array;
			Offset = index;
			Count = count;
		}
	}
}
