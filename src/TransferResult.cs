/*
 * Mutable outcome of a file push. Each result created by PushFileTransfer sets exactly one of
 * IsIncomplete, IsCancelled or Error.
 */
using System;

public class TransferResult
{
	private bool _isIncomplete;

	private bool _isCancelled;

	private Exception _error;
	
	public bool IsIncomplete
	{
		get
		{
			return _isIncomplete;
		}
		set
		{
			_isIncomplete = value;
		}
	}
	
	public bool IsCancelled
	{
		get
		{
			return _isCancelled;
		}
		set
		{
			_isCancelled = value;
		}
	}
	
	public Exception Error
	{
		get
		{
			return _error;
		}
		set
		{
			_error = value;
		}
	}
}
