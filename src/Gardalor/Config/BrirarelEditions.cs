/*
 * Serializable edition codes: the Linux values start at 100, and each Nvr variant sits one above
 * its base.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public enum BrirarelEditions
    {
        Windows    = 0,
        WindowsNvr = 1,
        Linux      = 100,
        LinuxNvr   = 101
    }
}
