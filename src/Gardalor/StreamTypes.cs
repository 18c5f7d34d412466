using System;

namespace Gardalor
{
    /// <summary>
    /// The video streams a camera channel may take: the main one and up to three alternative
    /// ones, in this order.
    /// </summary>
    [GardalorSerializable]
    public enum StreamTypes
    {
        Main,
        Alternative,
        SecondAlternative,
        ThirdAlternative
    }
}
