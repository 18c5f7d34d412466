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

        /// <summary>
        /// Counts count more holders on the same bytes; each is given back with ReleaseConsumers.
        /// </summary>
        void RetainConsumers(int count);

        void ReleaseConsumers(int count);
    }
}
