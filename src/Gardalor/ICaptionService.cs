/*
 * Service contract exposing caption parameters as one readable and writable property.
 */
using Gardalor.Config;

namespace Gardalor
{
    public interface ICaptionService : Gardalor.IService
    {
        CaptionParameters CaptionParameters { get; set; }
    }
}
