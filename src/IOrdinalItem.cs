/*
 * Exposes a single integer index for an item.
 */
using System;


public interface IOrdinalItem
{
    int Index { get; }
}
