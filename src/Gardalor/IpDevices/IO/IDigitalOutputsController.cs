using System.Collections.Generic;

namespace Gardalor.IpDevices.IO
{
    /// <summary>
    /// A device's digital outputs, as its driver offers them; ports are numbered from 0.
    /// </summary>
    public interface IDigitalOutputsController
    {
        void Reinitialization();

        DigitalOutputsCapabilities GetCapabilities();

        void SetOutput(int portIndex, int value);

        /// <summary>
        /// Plays the pulses on the port, where GetCapabilities().ImpulseModeSupports.
        /// </summary>
        void SetOutput(int portIndex, DigitalImpulse[] pulses);

        List<DigitalOutputState> GetOutputsStates();

        void CleanUp();
    }
}
