/*
 * Exposes an ItemRemoved event that carries a removed item's Guid.
 */
using System;

public interface IItemRemovedNotifier
{
    event Action<Guid> ItemRemoved;
}
