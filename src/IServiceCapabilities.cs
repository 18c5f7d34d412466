/*
 * Service advertising four yes or no capabilities: audio, video streaming, archiving and user
 * management.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface IServiceCapabilities : IService
{
    bool CanReceiveAudio { get; }
    bool CanStreamVideo { get; }
    bool CanArchive { get; }
    bool CanManageUsers { get; }
}
