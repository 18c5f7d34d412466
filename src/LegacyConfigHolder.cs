/*
 * Holds one process-wide IVideoDistributorFactory in a static field that any caller can read or
 * replace; it starts as null.
 */
using System;

[Obsolete]
public static class LegacyConfigHolder
{
    private static IVideoDistributorFactory _videoDistributorFactory;

    [Obsolete]
    public static IVideoDistributorFactory VideoDistributorFactory
    {
        get { return _videoDistributorFactory; }
        set { _videoDistributorFactory = value; }
    }
}
