/*
 * Carries channel parameters as eleven ints in declared order: image size, minimum and maximum
 * object size, maximum speed, and flag fields.
 */
namespace Gardalor.Analysis.TrackerNS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// All fields are 4-byte ints, so the struct is 44 bytes and reordering fields changes every
    /// later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LibChannelParam
    {
        public int imageWidth;
        public int imageHeight;
        public int minHeight;
        public int minWidth;
        public int maxHeight;
        public int maxWidth;
        public int maxSpeedX;
        public int maxSpeedY;
        public int needDebugPaint;
        public int flags;
        public int trackerType;
    }
}
