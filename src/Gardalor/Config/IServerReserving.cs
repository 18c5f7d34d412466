/*
 * Channel reserving service. It has an IsReserving query by channel Guid, per-channel start and
 * stop calls, and an availability update by server Guid. List methods fill, add to, refill and
 * clear the reserved, disabled and changed channel sets, alongside AllReservedChannels,
 * ChangedReservedChannels and DisabledChannelsCount.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    public interface IServerReserving : IService
    {
        IEnumerable<SecChannel> AllReservedChannels { get; }
        IEnumerable<SecChannel> ChangedReservedChannels { get; }

        int    DisabledChannelsCount    { get; }
        bool   IsReservedModeActived    { get; }

        bool IsReserving(Guid channelId);
        bool StartReserveUnavailableServers(Guid chId);
        void StopReserveAvailableServers(Guid chId);
        void UpdateServerUnavailableStatus(Guid serverId, bool isAvailable);

        void FillMyReservedChannels(List<SecChannel> myReservedChannelsDefs);
        void AddDisabledReservedChannel(SecChannel chDef);
        void AddChangedReserverdChannel(SecChannel secChannel);
        void RefillDisabledReservedChannels();
        void ClearChangedReservedChannels();
    }
}
