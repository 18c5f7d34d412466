/*
 * Static, settable holder for a shared IVideoDistributorFactory, marked obsolete.
 */
using System;

[Obsolete]
public static class DeprecatedServiceLocator
{
    [Obsolete]
    public static IVideoDistributorFactory LegacyService { get; set; }
}
