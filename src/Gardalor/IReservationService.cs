/*
 * Service answering per-channel queries keyed by Guid: a schedule planner reservation and
 * disabled, reserved and licensed flags.
 */
namespace Gardalor
{
    using System;

    public interface IReservationService : IService
    {
        ISchedulePlanner GetReservation(Guid channelId);
        bool IsDisabled(Guid channelId);
        bool IsReserved(Guid channelId);
        bool IsLicensed(Guid channelId);
    }
}
