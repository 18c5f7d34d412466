/*
 * Holds DefaultCapacity; because it is const, its value is compiled into each assembly that
 * references it.
 */
using System;

public static class ProtocolConstants
{
    public const Int32 DefaultCapacity = 12;
}
