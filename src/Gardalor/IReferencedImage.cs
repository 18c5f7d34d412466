using System.Drawing;

namespace Gardalor
{
    /// <summary>
    /// A referenced image: Size in pixels, Stride bytes a row, BitPerPixel bits a pixel.
    /// </summary>
    public interface IReferencedImage : IReferencedData
    {
        Size Size { get; }

        int Stride { get; }

        int BitPerPixel { get; }

        /// <summary>
        /// Each call returns a new object that the caller disposes.
        /// </summary>
        IUnsafeBytes TryGetUnsafeBytes();
    }
}
