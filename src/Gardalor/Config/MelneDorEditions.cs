using System;

namespace Gardalor.Config
{
    /// <summary>
    /// Lists editions, with Windows at 0 and 1 and Linux at 100 and 101.
    /// </summary>
    [Serializable()]
    public enum MelneDorEditions
    {
        Windows = 0,
        WindowsNvr,
        Linux = 100,
        LinuxNvr
    }
}
