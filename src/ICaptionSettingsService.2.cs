/*
 * Service exposing caption parameters through one read-write property.
 */
using Gardalor;
using Gardalor.Config;

public interface ICaptionSettingsService : IService
{
    CaptionParameters CaptionParameters { get; set; }
}
