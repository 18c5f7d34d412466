/*
 * Compares two tracked objects described as clusters of two parts with up to three clusters each.
 * OrderPartClusters puts each object's clusters into six fixed slots, and BuildMatch pairs the two
 * objects slot by slot. For each pair, ComputePartDifference gives a size gap, an X/Y distance and
 * a CIEDE2000 color difference. BuildMatches picks the reference sample out of a comparison list
 * and matches every sample against it. FlattenDifferences turns one match into a flat numeric
 * vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Analysis.NeuroTracking;

/// <summary>
/// Класс для сравнения кластеров
/// </summary>
public class ClusterMatcher {
	/// <summary>
	/// Определение похожести двух кластеров
	/// </summary>
	public static PartDifference ComputePartDifference( Gardalor.Analysis.NeuroTracking.PartCluster a, Gardalor.Analysis.NeuroTracking.PartCluster b ) {
		// With both clusters missing, the shared static PartDifference.Empty instance is returned
		// rather than a new object.
		if( a == null && b == null )
			return PartDifference.Empty;
		// One missing cluster is compared with the all-zero cluster, so the result is the present
		// cluster's own magnitudes: its absolute size, its distance from the origin and its color
		// difference from L=a=b=0.
		if( a == null )
			return ComputePartDifference( b, Gardalor.Analysis.NeuroTracking.PartCluster.Zero );
		if( b == null )
			return ComputePartDifference( a, Gardalor.Analysis.NeuroTracking.PartCluster.Zero );

		PartDifference lt = new PartDifference();
		// The part index comes from a when it is non-zero, otherwise from b; if both are 0 it
		// stays 0.
		if( a.Part != 0 )
			lt.Part = a.Part;
		else if( b.Part != 0 )
			lt.Part = b.Part;
		lt.SizeDifference = Math.Abs( a.Size - b.Size );
		lt.PositionDistance = Math.Sqrt( Math.Pow( (a.X - b.X), 2 ) + Math.Pow( (a.Y - b.Y), 2 ) );
		// DeltaE2000 takes PtzPosition, so the L, a and b color channels are packed into Pan, Tilt
		// and Zoom in that order.
		PtzPosition i = new PtzPosition { Pan = a.L, Tilt = a.a, Zoom = a.b };
		PtzPosition j = new PtzPosition { Pan = b.L, Tilt = b.a, Zoom = b.b };
		lt.ColorDifference = ColorDeltaE2000.DeltaE2000( i, j );
		return lt;
	}

	public static List<Gardalor.Analysis.NeuroTracking.PartCluster> OrderPartClusters( Gardalor.Analysis.NeuroTracking.ObjectClusters clusters ) {
		List<Gardalor.Analysis.NeuroTracking.PartCluster> PartKlasters = new List<Gardalor.Analysis.NeuroTracking.PartCluster>();

		// Six slots are two parts times three clusters, matching ObjectPartCount and
		// MaxPartCluster; slots that get no cluster stay null.
		for( int k = 0; k < 6; k++ ) {
			PartKlasters.Add( null );
		}

		var ind = new int[3];
		for( int i = 0, end = clusters.Clusters.Count; i < end; i++ ) {
			Gardalor.Analysis.NeuroTracking.PartCluster klast = clusters.Clusters[i];
			// The slot is (Part - 1) * 3 plus the count of clusters of that part seen so far; e.g.
			// the second cluster of part 2 goes to slot 3 + 1 = 4. Part must be 1 or 2 and each
			// part may have at most three clusters, otherwise the index falls outside the six-slot
			// list or the three-entry counter.
			PartKlasters[(klast.Part - 1) * 3 + ind[klast.Part]] = klast;
			ind[klast.Part] += 1;
		}

		return PartKlasters;
	}

	/// <summary>
	/// Сравнение объектов кластерами
	/// </summary>
	public static ObjectClusterMatch BuildMatch( Gardalor.Analysis.NeuroTracking.ObjectClusters x, Gardalor.Analysis.NeuroTracking.ObjectClusters y, double result ) {
		ObjectClusterMatch match = new ObjectClusterMatch();
		match.SourceObjectID = x.ObjectID;
		match.TargetObjectID = y.ObjectID;
		match.Score = result;

		// Both lists always have six slots in the same layout, so index i pairs the same part and
		// rank in both objects; null slots are handled inside ComputePartDifference.
		List<Gardalor.Analysis.NeuroTracking.PartCluster> xkl = OrderPartClusters( x );
		List<Gardalor.Analysis.NeuroTracking.PartCluster> ykl = OrderPartClusters( y );

		int count = xkl.Count;
		match.PartDifferences = new List<PartDifference>();
		for( int i = 0; i < count; i++ ) {
			match.PartDifferences.Add( ComputePartDifference( xkl[i], ykl[i] ) );
		}

		return match;
	}

	public static List<ObjectClusterMatch> BuildMatches( List<Gardalor.Analysis.NeuroTracking.ObjectComparison> comparisons ) {
		List<ObjectClusterMatch> matches = new List<ObjectClusterMatch>();
		int count = comparisons.Count();

		Gardalor.Analysis.NeuroTracking.ObjectClusters reference = null;
		for( int i = 0; i < count; i++ ) {
			// The reference is the first sample whose own ObjectID equals the comparison's
			// TargetID.
			if( comparisons[i].TargetID == comparisons[i].Sample.ObjectID ) {
				reference = comparisons[i].Sample;
				break;
			}
		}
		// Without a reference no match can be built and null is returned, not an empty list.
		if( reference == null )
			return null;

		// The reference's own comparison is matched too, so one match compares the reference with
		// itself.
		for( int i = 0; i < count; i++ ) {
			ObjectClusterMatch match = BuildMatch( reference, comparisons[i].Sample, comparisons[i].Result );
			matches.Add( match );
		}

		return matches;
	}

	public static double[] FlattenDifferences( ObjectClusterMatch match ) {
		int count = match.PartDifferences.Count;
		// Three values per part difference in the order size, position, color; six differences
		// give 18 values, and values[7] is the position distance of difference 2.
		double[] values = new double[count * 3];
		for( int i = 0; i < count; i++ ) {
			int offset = i * 3;
			values[offset] = match.PartDifferences[i].SizeDifference;
			values[offset + 1] = match.PartDifferences[i].PositionDistance;
			values[offset + 2] = match.PartDifferences[i].ColorDifference;
		}
		return values;
	}
}
