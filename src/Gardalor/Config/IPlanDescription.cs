using System;

namespace Gardalor.Config
{
    /// <summary>
    /// A plan (map) of the configuration as plugins see it: its name and image.
    /// </summary>
    public interface IPlanDescription
    {
        Guid ImageId { get; }

        string Name { get; }

        string GetFullPathToImage();

        /// <summary>
        /// The configuration's own plan object.
        /// </summary>
        object GetSource();
    }
}
