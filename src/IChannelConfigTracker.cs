public interface IChannelConfigTracker : Gardalor.IService {
    /// <summary>
    /// An event holds a reference to every handler, so a subscriber stays reachable until it
    /// unsubscribes.
    /// </summary>
    event System.Action ConfigChanged;
    event System.Action ConfigSaved;
    System.Boolean IsSynchronized { get; }
    System.Boolean IsMaintenanceMode { get; set; }
    System.Collections.Generic.IList<Gardalor.Config.SecChannel> ChangedChannels { get; }
    System.Collections.Generic.IList<Gardalor.Config.SecChannel> ChangedReplicationChannels { get; }
    System.Collections.Generic.IList<Gardalor.Config.SecChannel> ChangedVideoAnalystChannels { get; }
    /// <summary>
    /// The channel lists are mutable IList instances, while the disabled list is read-only.
    /// SyncRoot is the object for locking while the lists are read or changed across threads.
    /// </summary>
    System.Object SyncRoot { get; }
    System.Collections.Generic.IList<Gardalor.Config.SecChannel> ChannelsAttachedToThisServer { get; }
    System.Collections.Generic.IList<Gardalor.Config.SecChannel> ReplicationChannelsAttachedToThisServer { get; }
    System.Collections.Generic.IReadOnlyList<Gardalor.Config.SecChannel> DisabledChannelsAttachedToThisServer { get; }
    void LoadChannels();
    void SaveChanges();
    void ClearChanges();
    void ResetChangeTracking();
    void ValidateChannels();
}
