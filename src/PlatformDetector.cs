/*
 * Sets OSType from the running OS. Unix is checked last so it wins if both checks match, and if
 * neither matches the property keeps its default.
 */
using System;

using Gardalor;

internal class PlatformDetector : EnvironmentContext
{
    public OSType OSType { get; }

    public PlatformDetector()
    {
        if (Environment.OSVersion.IsWindows())
        {
            this.OSType = OSType.Windows;
        }

        if (Environment.OSVersion.IsUnix())
        {
            this.OSType = OSType.Linux;
        }
    }
}
