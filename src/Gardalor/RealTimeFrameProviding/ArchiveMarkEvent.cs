using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user set a mark in a channel's archive.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("4AD62716-0B27-4EF6-BCA2-5A8EED104290")]
    public class ArchiveMarkEvent : RawEvent
    {
    }
}
