/*
 * Service exposing caption parameters that can be both read and replaced.
 */
using Gardalor;
using Gardalor.Config;

public interface ICaptionSettings : IService
{
    CaptionParameters CaptionParameters { get; set; }
}
