/*
 * Declares, on a partial interface, a method that returns a channel name.
 */
using System;

public partial interface IVersionedComponent
{
    string GetChannelName();
}
