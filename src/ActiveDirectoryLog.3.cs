/*
 * Static logging helpers for Active Directory errors and information. Plain errors and info go
 * straight to a named logger. Source-tagged messages go through an anti-flood policy. COM
 * exceptions are turned into readable text by looking up their error code in a small map, with a
 * formatted fallback for codes not in the map.
 */
using Gardalor;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ActiveDirectoryLog
{
	private const string TRACE_IDENT = "ActiveDirectory";
	private const string INFO_TRACE_IDENT = "ActiveDirectory.Info";

	private const string ACTIVE_DIRECTORY_ERROR_WRONG_CREDENTIALS =
		"Error in  Active Directory. Wrong Credentials.";

	private const string ACTIVE_DIRECTORY_ERROR_SERVER_UNAVAILABLE =
		"Error in  Active Directory. Server unavailable.";

	private const string ACTIVE_DIRECTORY_ERROR_UNKNOWN = "Error in  Active Directory. Unknown error, HResult={0}.";

	private static readonly IMcLogger _logHelper = LogHost.GetLogger2( TRACE_IDENT );
	/// <summary>
	/// Messages routed through this policy are the ones that take a source argument; the other
	/// methods bypass it.
	/// </summary>
	private static readonly AntiFloodPolicy _infoTraceHelper = new AntiFloodPolicy( INFO_TRACE_IDENT, 60000, false );

	public const int WrongCredentialsErrorCode = unchecked( ( int )0x8007052E );
	public const int ServerUnavailableErrorCode = unchecked( ( int )0x8007203A );

	/// <summary>
	/// Keys must stay distinct, since a duplicate key in this initializer would throw when the type
	/// is first used.
	/// </summary>
	private static readonly Dictionary<int, string> _errorsHResultMap = new Dictionary<int, string>()
	{
		{ WrongCredentialsErrorCode, ACTIVE_DIRECTORY_ERROR_WRONG_CREDENTIALS },
		{ ServerUnavailableErrorCode, ACTIVE_DIRECTORY_ERROR_SERVER_UNAVAILABLE }
	};

	public static void LogUnknownError( Exception e )
	{
		// The template's placeholder is filled with an empty string, so this message carries no
		// error code.
		_logHelper.LogException( e, string.Format( ACTIVE_DIRECTORY_ERROR_UNKNOWN, string.Empty ) );
	}

	public static void LogError( Exception e, string message )
	{
		_logHelper.LogException( e, message );
	}

	public static void LogComException( COMException e )
	{
		// Codes missing from the map are written into the template as a signed decimal int, so
		// codes with the high bit set print as negative numbers; the result is logged at info
		// level.
		if( !_errorsHResultMap.TryGetValue( e.ErrorCode, out var message ) )
		{
			message = string.Format( ACTIVE_DIRECTORY_ERROR_UNKNOWN, e.ErrorCode );
		}

		_logHelper.LogInfoException( e, message );
	}

	public static void LogInfoMessage( string source, string message )
	{
		_infoTraceHelper.Trace( source, message, false );
	}

	public static void LogErrorWithSource( string source, Exception e, string message )
	{
		_infoTraceHelper.TraceException( source, e, message, false );
	}

	public static void LogInfo( string message )
	{
		_logHelper.LogInfo( message );
	}
}
