/*
 * Mutable holder for an operation's outcome: completion and abort flags plus any error, with
 * nothing tying them together.
 */
using System;

public class OperationStatus
{
	private bool _isCompleted;

	private bool _isAborted;

  private Exception _error;

  public bool IsCompleted
  {
    get
    {
      return _isCompleted;
    }
    set
    {
      _isCompleted = value;
    }
  }

  public bool IsAborted
  {
    get
    {
      return _isAborted;
    }
    set
    {
      _isAborted = value;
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
