/*
 * Service exposing caption parameters as a single property that can be read or replaced.
 */
using Gardalor;
using Gardalor.Config;

public interface ICaptionSettings : IService
{
    CaptionParameters CaptionParameters { get; set; }
}
