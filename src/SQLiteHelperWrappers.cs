/*
 * Holds two process-wide static slots, a video distributor factory and a socket factory. Each
 * stays null until assigned and can be read or replaced by any caller; both holders are marked
 * obsolete.
 */
using System;

// ReSharper disable once CheckNamespace
[Obsolete]
public static class ServiceLocatorHolder
{
    private static IVideoDistributorFactory _locator = null;

    [Obsolete]
    public static IVideoDistributorFactory Locator
    {
        get
        {
            return _locator;
        }

        set
        {
            _locator = value;
        }
    }
}

[Obsolete]
public static class TraceSinkHolder
{
    private static ISocketFactory _sink = null;

    [Obsolete]
    public static ISocketFactory Sink
    {
        get
        {
            return _sink;
        }

        set
        {
            _sink = value;
        }
    }
}
