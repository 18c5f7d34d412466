using System;

namespace Gardalor.InputControllers
{
    /// <summary>
    /// An input controller (joystick, keyboard) that an input controller service has found.
    /// </summary>
    public interface IInputController
    {
        string Id { get; }

        string Name { get; }

        /// <summary>
        /// The id of the service that found the controller.
        /// </summary>
        Guid ServiceId { get; }
    }
}
