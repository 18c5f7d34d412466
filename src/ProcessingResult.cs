/*
 * Mutable result of a processing step: completion and handled flags plus an optional error,
 * defaulting to false, false and null.
 */
using System;

public class ProcessingResult
{
    private bool _isCompleted;
    private bool _isHandled;
    private Exception _error;

    public bool IsCompleted
    {
        set => _isCompleted = value;
        get => _isCompleted;
    }

    public bool IsHandled
    {
        set => _isHandled = value;
        get => _isHandled;
    }

    public Exception Error
    {
        set => _error = value;
        get => _error;
    }
}
