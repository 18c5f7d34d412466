public interface IChannelTopology {
    System.String Label { get; }
    /// <summary>
    /// Exposes a mutable Dictionary and Lists, so a caller can change the hierarchy seen by every
    /// other holder of this topology.
    /// </summary>
    System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<System.Guid>> ChannelHierarchy { get; }
}
