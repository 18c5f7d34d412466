/// <summary>
/// Service exposing caption parameters as a property that can be read and written.
/// </summary>
public interface ICaptionParametersService : Gardalor.IService {
    Gardalor.Config.CaptionParameters CaptionParameters { get; set; }
}
