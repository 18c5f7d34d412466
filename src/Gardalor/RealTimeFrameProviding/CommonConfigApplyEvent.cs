using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The common configuration was applied.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("733D502E-E749-4E3C-BD60-304ED1EA5D45")]
    public class CommonConfigApplyEvent : RawEvent
    {
    }
}
