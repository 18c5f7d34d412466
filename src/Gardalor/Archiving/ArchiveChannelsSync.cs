/*
 * Merges data from several channels into one stream by holding one pending result per channel id
 * in DataMap. Derived classes supply how data is read and which channel goes next, through
 * GetNextSrcId. Each call to GetNextData or TakeNextDataMapItem first fills channels missing from
 * the map, then returns the chosen channel's held result and refills that slot. A result whose
 * IsEndOfData is null counts as pending; once no slot is pending, both methods return null. No
 * locking guards DataMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Gardalor.Archiving
{
    public abstract class ArchiveChannelsSync<T> where T : class, IReferencedData
    {
        /// <summary>
        /// Channel ids to merge, also used as the keys of DataMap; the list is stored by reference.
        /// </summary>
        protected readonly List<int> ChannelIds;

        /// <summary>
        /// One held result per channel id; a count below ChannelIds.Count means some channel still
        /// needs its first read.
        /// </summary>
        protected readonly Dictionary<int, ArchiveChannelsSyncResult<T>> DataMap = new Dictionary<int, ArchiveChannelsSyncResult<T>>();

        protected ArchiveChannelsSync(List<int> channelIds)
        {
            if (channelIds == null)
                throw new ArgumentNullException("channelIds");
            if (channelIds.Count < 1)
                throw new ArgumentException("channels.Count < 1");
            this.ChannelIds = channelIds;
        }

        /// <summary>
        /// Must return a key already in DataMap: GetNextData throws its own exception otherwise,
        /// and TakeNextDataMapItem fails on the dictionary lookup.
        /// </summary>
        public abstract int GetNextSrcId();

        /// <summary>
        /// Reads the following item for a channel when TakeNextDataMapItem refills the slot it just
        /// emptied.
        /// </summary>
        protected abstract ArchiveChannelsSyncResult<T> PrepareNextDataForPlaceIndex(int placeIndex);

        /// <summary>
        /// Receives channel ids from both the first fill and the refill in GetNextData.
        /// </summary>
        protected abstract ArchiveChannelsSyncResult<T> GetDataForSrcId(int placeIndex);

        /// <summary>
        /// Reads the first item for a channel when FillDataMap fills slots, using the play
        /// direction and frame step flags.
        /// </summary>
        protected abstract ArchiveChannelsSyncResult<T> CheckAndTakeNextDataForPlaceIndex(int placeIndex, bool isPlayForward, bool isFrameStep);

        public ArchiveChannelsSyncResult<T> GetNextData()
        {
            try
            {
                // If a freshly read result has an end flag, true or false, it is returned at once
                // and stays in the map, and any later channels are left for the next call. The
                // null fallback carries false, so it too returns here.
                if (this.DataMap.Count < this.ChannelIds.Count)
                {
                    foreach (int channelId in this.ChannelIds)
                    {
                        if (this.DataMap.ContainsKey(channelId))
                            continue;

                        var result = this.GetDataForSrcId(channelId)
                                     ?? new ArchiveChannelsSyncResult<T>(channelId, null, false);
                        this.DataMap.Add(channelId, result);
                        if (result.IsEndOfData.HasValue)
                            return result;
                    }
                }

                // Only a null IsEndOfData marks data still to give; the fallback built with false
                // never counts as pending.
                bool hasPendingData = this.DataMap.Any(pair => !pair.Value.IsEndOfData.HasValue);
                if (!hasPendingData)
                    return null;

                int srcId = this.GetNextSrcId();
                if (!this.DataMap.ContainsKey(srcId))
                    throw new Exception("Error in ArchiveChannelsSync->FindChannelToPop");

                var current = this.DataMap[srcId];
                // The slot is refilled before the old result is returned, so the next selection
                // sees this channel's following item.
                this.DataMap[srcId] = this.GetDataForSrcId(srcId)
                                      ?? new ArchiveChannelsSyncResult<T>(srcId, null, false);
                return current;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "dfgkfmdfkgusdkf");
                throw;
            }
        }

        public ArchiveChannelsSyncResult<T> TakeNextDataMapItem(bool isPlayForward, bool isFrameStep)
        {
            try
            {
                // Unlike GetNextData, filling here never returns early, so every missing channel
                // gets a slot before one is chosen.
                if (this.DataMap.Count < this.ChannelIds.Count)
                    this.FillDataMap(isPlayForward, isFrameStep);

                if (!this.DataMap.Any(pair => !pair.Value.IsEndOfData.HasValue))
                    return null;

                int srcId = this.GetNextSrcId();
                var current = this.DataMap[srcId];
                // Refills through PrepareNextDataForPlaceIndex, not through the check-and-take
                // call used for the first fill.
                this.DataMap[srcId] = this.PrepareNextDataForPlaceIndex(srcId)
                                      ?? new ArchiveChannelsSyncResult<T>(srcId, null, false);
                return current;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "error while picking next data");
                throw;
            }
        }

        /// <summary>
        /// Adds one result for each channel not yet in the map; a null from the derived class
        /// becomes a result with no data and an end flag of false.
        /// </summary>
        private void FillDataMap(bool isPlayForward, bool isFrameStep)
        {
            foreach (int channelId in this.ChannelIds)
            {
                if (this.DataMap.ContainsKey(channelId))
                    continue;

                var result = this.CheckAndTakeNextDataForPlaceIndex(channelId, isPlayForward, isFrameStep)
                             ?? new ArchiveChannelsSyncResult<T>(channelId, null, false);
                this.DataMap.Add(channelId, result);
            }
        }
    }
}
