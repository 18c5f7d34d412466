/*
 * Service that exposes caption parameters for reading and writing.
 */
using Gardalor;
using Gardalor.Config;

public interface ICaptionParametersService : IService
{
    CaptionParameters CaptionParameters { get; set; }
}
