namespace Gardalor
{
    /// <summary>
    /// A referenced window of Length bytes in Buffer, starting at Offset; the indexer is relative to
    /// Offset.
    /// </summary>
    public interface IReferencedBytes : IReferencedData
    {
        int Offset { get; }

        int Length { get; }

        byte[] Buffer { get; }

        byte this[int relativeIndex] { get; set; }

        IReferencedBytes CreateReferencedBytesCopy();
    }
}
