using System;

namespace Gardalor.CloudProviding
{
    /// <summary>
    /// Frames that come from outside (a plugin or the cloud) kept per camera until they are taken.
    /// </summary>
    public interface IExternalBinaryFramesProvider : IService
    {
        void AddFrame(IBinaryFrame binaryFrame);

        void RemoveCamera(Guid cameraId);

        /// <summary>
        /// The next frame of the camera, or null if none comes.
        /// </summary>
        IBinaryFrame GetFrameOrDefault(Guid cameraId);
    }
}
