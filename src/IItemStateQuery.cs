/*
 * Service for querying channel analysers by state: active, inactive, failed, available and
 * pending. It offers collection getters, per-id state checks and per-id finders. LookupItem adds a
 * throwException flag, true by default, and opt-in impersonation for expired or missing
 * delegation.
 */
using Gardalor;
using System;
using System.Collections.Generic;

public interface IItemStateQuery : IService
{
    bool IsAnonymousHelper { get; }

    IReadOnlyCollection<ChannelAnalyser> GetActiveItems();
    IReadOnlyCollection<ChannelAnalyser> GetInactiveItems();
    IReadOnlyCollection<ChannelAnalyser> GetFailedItems();
    IReadOnlyCollection<ChannelAnalyser> GetAvailableItems();

    bool IsItemActive(Guid itemId);
    bool IsItemPending(Guid itemId);
    bool IsItemFailed(Guid itemId);
    bool IsItemAvailable(Guid itemId);

    ChannelAnalyser FindActiveItem(Guid itemId);
    ChannelAnalyser FindPendingItem(Guid itemId);
    ChannelAnalyser FindFailedItem(Guid itemId);
    ChannelAnalyser FindItem(Guid itemId);

    ChannelAnalyser LookupItem(Guid itemId, bool throwException = true, bool impersonateIfDelegationExpired = false, bool impersonateIfDelegationNotFound = false);
}
