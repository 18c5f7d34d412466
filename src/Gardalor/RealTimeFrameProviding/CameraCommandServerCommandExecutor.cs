/*
 * Runs camera commands for a real-time camera channel by handing each one to the IP device
 * commands service that the command processor holds.
 */
using Gardalor.ClientServer.Interfaces;
using System.Collections.Concurrent;

namespace Gardalor.RealTimeFrameProviding
{
    class CameraCommandServerCommandExecutor : ServerCommandExecutor<CameraCommand>
    {
        private readonly CommandProcessor _commandProcessor;

        internal CameraCommandServerCommandExecutor(IServerCommandExecutor nextExecutor, CommandProcessor commandProcessor, RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        {
            _commandProcessor = commandProcessor;
        }

        protected override void ExecuteInternal(CameraCommand cameraCommand)
        {
            // When the processor has no commands service, the camera command is ignored and
            // nothing is thrown.
            if (_commandProcessor.IpDeviceCommandsService != null)
                _commandProcessor.IpDeviceCommandsService.ExecuteCommandAsync(cameraCommand);
        }
    }
}
