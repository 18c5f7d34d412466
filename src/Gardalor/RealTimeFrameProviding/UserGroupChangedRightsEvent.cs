using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The rights of a user group were changed.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("F87050FA-1D71-4262-90FC-FD218166CF3A")]
    public class UserGroupChangedRightsEvent : RawEvent
    {
    }
}
