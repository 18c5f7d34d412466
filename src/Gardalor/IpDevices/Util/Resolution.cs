using System;

namespace Gardalor.IpDevices.Util
{
    /// <summary>
    /// A picture size in pixels, as a device offers it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public struct Resolution
    {
        public Resolution(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
