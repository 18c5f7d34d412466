namespace Gardalor.Services
{
    /// <summary>
    /// Масштабирование BGR-изображений, которое сервер отдаёт плагинам.
    /// </summary>
    public interface IImageResizer
    {
        /// <summary>
        /// Scales raw BGR bytes into bgrV1, reusing it when its length fits; dstStride comes back as
        /// the stride of the result.
        /// </summary>
        void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality);

        bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality);

        bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality);
    }
}
