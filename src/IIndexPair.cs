/*
 * Exposes two integer index arrays, named primary and secondary.
 */
using Gardalor;
using Gardalor.Config;

public interface IIndexPair {
	int[] PrimaryIndexes { get; }
	int[] SecondaryIndexes { get; }
}
