using System;

public interface IVersionedComponent
{
    string GetChannelName();
    Version GetVersion();
}
