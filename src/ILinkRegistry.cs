/*
 * Disposable registry contract that adds and removes object-to-channel links, each given by two
 * Guids.
 */
using System;

public interface ILinkRegistry : IDisposable
{
    void AddLink(Guid objectId, Guid channelId);

    void RemoveLink(Guid objectId, Guid channelId);
}
