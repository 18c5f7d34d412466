/*
 * Adds read-write caption parameters to a service contract.
 */
using Gardalor.Config;

public interface ICaptionedService : Gardalor.IService
{
	CaptionParameters CaptionParameters { get; set; }
}
