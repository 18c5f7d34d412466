using System;
using System.Drawing;

namespace Gardalor.Services
{
    /// <summary>
    /// Создание изображений, которое сервер отдаёт плагинам.
    /// </summary>
    public interface IImageCreator
    {
        /// <summary>
        /// Wraps the referenced bytes as an image without copying them.
        /// </summary>
        IReferencedImage GetReferenceImageFromReferenceBytes(DateTime timestamp, Size size, int stride,
            int bitPerPixel, IReferencedBytes referencedBytes);
    }
}
