/// <summary>
/// Exposes two int arrays: sample indices and offsets.
/// </summary>
public interface ISampleIndexes {
    int[] Indices { get; }

    int[] Offsets { get; }
}
