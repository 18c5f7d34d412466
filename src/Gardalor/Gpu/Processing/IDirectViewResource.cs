namespace Gardalor.Gpu.Processing
{
    /// <summary>
    /// A resource of the GPU presentation (DirectView): a device, a buffer, a window.
    /// </summary>
    public interface IDirectViewResource
    {
    }
}
