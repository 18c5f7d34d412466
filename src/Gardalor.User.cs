/*
 * Declares contracts for controlling the archive queue and for reading a connection's load factor
 * and overload status.
 */
using System.Windows;


public interface IArchiveQueueController
{
    Gardalor.Analysis.ChangeArchiveQueueState GetQueueState();
    void SetQueueLimit(int value);
    void AskForChangeArchiveToAlternative();
}

public interface IConnectionLoadInfo
{
    double LoadFactor { get; }
    Gardalor.ClientServer.WebSockets.ConnectionOverloadStatus OverloadStatus { get; }
}
