using System;

/// <summary>
/// Sends a command to an analyst plugin working on a channel and returns its answer.
/// </summary>
public interface IAnalystPluginCommandSender
{
    object SendCommand(Guid channelId, Guid analystPluginId, object command);
}
