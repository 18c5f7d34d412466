/*
 * Computes the CIEDE2000 color difference between two colors whose L, a and b channels arrive in
 * the Pan, Tilt and Zoom fields of PtzPosition. Also holds the serializable tracking data model. A
 * TrackingResult holds a target ID and comparisons of that target against samples. Each sample is
 * either a list of part clusters or a byte index array, both reached through the NSample property,
 * and a request type carries a result to the server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor.ClientServer;

public static class ColorDeltaE2000 {
	/// <summary>
	/// CIEDE2000 http://ru.wikipedia.org/wiki/CIEDE2000
	/// </summary>
	public static double DeltaE2000( PtzPosition a, PtzPosition b ) {
		double C1 = Math.Sqrt( a.Tilt * a.Tilt + a.Zoom * a.Zoom );
		double C2 = Math.Sqrt( b.Tilt * b.Tilt + b.Zoom * b.Zoom );
		// The constant 6103515625 is 25^7 from the CIEDE2000 chroma compensation; G adjusts the a
		// axis by the mean chroma.
		double t = Math.Pow( ( C1 + C2 ) / 2, 7 );
		double G = 0.5 * ( 1 - Math.Sqrt( t / ( t + 6103515625 ) ) );
		double a1Prime = ( 1.0 + G ) * a.Tilt;
		double a2Prime = ( 1.0 + G ) * b.Tilt;

		double CPrime1 = Math.Sqrt( a1Prime * a1Prime + a.Zoom * a.Zoom );
		double CPrime2 = Math.Sqrt( a2Prime * a2Prime + b.Zoom * b.Zoom );
		// Hue angles are taken with Atan2 in degrees and shifted into 0..360.
		double hPrime1 = Math.Atan2( a.Zoom, a1Prime ) * 180.0 / Math.PI;
		if( hPrime1 < 0 ) hPrime1 += 360;
		double hPrime2 = Math.Atan2( b.Zoom, a2Prime ) * 180.0 / Math.PI;
		if( hPrime2 < 0 ) hPrime2 += 360;

		double dhPrime;
		double dLPrime = b.Pan - a.Pan;
		double dCPrime = CPrime2 - CPrime1;
		double dHPrime;
		var subHPrime = Math.Abs( hPrime1 - hPrime2 );
		// When either adjusted chroma is zero, hue is undefined and the hue difference is treated
		// as 0.
		if( CPrime1 * CPrime2 == 0.0 ) {
			dhPrime = 0.0;
		} else {
			if( subHPrime <= 180.0 ) {
				dhPrime = hPrime2 - hPrime1;
			} else if( subHPrime > 180.0 && hPrime2 <= hPrime1 ) {
				dhPrime = hPrime2 - hPrime1 + 360.0;
			} else {
				dhPrime = hPrime2 - hPrime1 - 360.0;
			}
		}

		// Dividing by 360 instead of 180 takes the sine of half the hue difference in radians.
		dHPrime = 2 * Math.Sqrt( CPrime1 * CPrime2 ) * Math.Sin( dhPrime * Math.PI / 360.0 );

		double LPrime = ( a.Pan + b.Pan ) / 2;
		double CPrime = ( CPrime1 + CPrime2 ) / 2;
		double HPrime;
		if( CPrime1 * CPrime2 == 0.0 ) {
			HPrime = 0.0;
		} else {
			if( subHPrime <= 180.0 ) {
				HPrime = ( hPrime1 + hPrime2 ) / 2;
			} else if( subHPrime > 180.0 && hPrime1 + hPrime2 < 360 ) {
				HPrime = ( hPrime1 + hPrime2 + 360 ) / 2;
			} else {
				HPrime = ( hPrime1 + hPrime2 - 360 ) / 2;
			}
		}

		double lPrime50Squared = ( LPrime - 50.0 );
		lPrime50Squared *= lPrime50Squared;
		double T = 1.0
				   - 0.17 * Math.Cos( Deg( HPrime - 30.0 ) )
				   + 0.24 * Math.Cos( Deg( 2.0 * HPrime ) )
				   + 0.32 * Math.Cos( Deg( 3.0 * HPrime + 6.0 ) )
				   - 0.20 * Math.Cos( Deg( 4.0 * HPrime - 63.0 ) );

		double hPrimeMinus275DividedBy25Squared = ( HPrime - 275.0 ) / 25.0;
		hPrimeMinus275DividedBy25Squared *= hPrimeMinus275DividedBy25Squared;

		double Rc = 2 * Math.Sqrt( ( Math.Pow( CPrime, 7 ) ) / ( Math.Pow( CPrime, 7 ) + 6103515625.0 ) );

		double Sl = 1 + ( ( 0.015 * lPrime50Squared ) / ( Math.Sqrt( 20 + lPrime50Squared ) ) );
		double Sc = 1 + 0.045 * CPrime;
		double Sh = 1 + 0.015 * CPrime * T;
		// Rt couples the chroma and hue terms; the 30-degree peak fades as the mean hue moves away
		// from 275.
		double Rt = -Math.Sin( Deg( 2.0 * 30 * Math.Exp( -hPrimeMinus275DividedBy25Squared ) ) ) * Rc;

		// Each delta is divided by a public static weight and its scaling term; all weights
		// default to 1.0.
		double dLApostr = dLPrime / ( LightnessWeight * Sl );
		double dCApostr = dCPrime / ( HueWeight * Sc );
		double dHApostr = dHPrime / ( ChromaWeight * Sh );

		return Math.Sqrt( dLApostr * dLApostr + dCApostr * dCApostr + dHApostr * dHApostr + Rt * dCApostr * dHApostr );
	}

	private static double Deg( double degree ) {
		return degree * Math.PI / 180.0;
	}

	/// <summary>
	/// These weights are mutable statics, so a change affects every later DeltaE2000 call
	/// process-wide.
	/// </summary>
	public static double LightnessWeight = 1.0;
	public static double ChromaWeight = 1.0;
	public static double HueWeight = 1.0;
}

namespace Gardalor.Analysis.NeuroTracking {
	[Serializable]
	public class TrackingResultSaveRequest : CommandRequest {
		/// <summary>
		/// Missing data during deserialization leaves the result null instead of failing.
		/// </summary>
		[OptionalField]
		private readonly TrackingResult _result;

		public TrackingResult Result {
			get { return _result; }
		}

		public TrackingResultSaveRequest( string serverUrl, Guid channelId, AuthInfo authInfo, TrackingResult result )
			: base( new ServerUrls(serverUrl), channelId, authInfo ) {
			_result = result;
		}
	}

	[System.Serializable]
	public class TrackingResult {
		/// <summary>
		/// Объект который участвует в трекинге
		/// </summary>
		public Guid TargetID;

		/// <summary>
		/// Результаты трекинга
		/// </summary>
		public List<NeuroComparison> Results;
	}

	[System.Serializable]
	public class NeuroComparison {
		public Guid TargetID;
		public double Result;

		/// <summary>
		/// The base comparison has no sample; ObjectComparison and IndexComparison return their
		/// typed Sample here.
		/// </summary>
		public virtual NeuroClusters NSample {
			get { return null; }
		}
	}

	[Serializable]
	public class ObjectComparison : NeuroComparison {
		public ObjectClusters Sample;

		public override NeuroClusters NSample {
			get { return Sample; }
		}
	}

	[System.Serializable]
	public class IndexComparison : NeuroComparison {
		public IndexClusters Sample;

		public override NeuroClusters NSample {
			get { return Sample; }
		}
	}

	[System.Serializable]
	public abstract class NeuroClusters {
		public Guid ObjectID;
	}

	[System.Serializable]
	public class IndexClusters : NeuroClusters {
		/// <summary>
		/// Индекс области объекта в диапазоне 0-9
		/// Индексы упорядоченны по возрастанию размера.
		/// </summary>
		public byte[] Index;
	}

	/// <summary>
	/// Характеристики кластов для описания объекта
	/// </summary>
	[System.Serializable]
	public class ObjectClusters : NeuroClusters {
		/// <summary>
		/// Кластеры объекта, упорядоченны  (глобальная сортировка данных по весу, затем сортировка трех кластеров одной части по размерности)
		/// </summary>
		public List<PartCluster> Clusters;

		/// <summary>
		/// Two parts of up to three clusters each give the six slots used when objects are paired
		/// by cluster.
		/// </summary>
		public const int ObjectPartCount = 2;
		public const int MaxPartCluster = 3;
	}

	[System.Serializable]
	public class PartCluster {
		public int Part;
		public double Size;
		public double X;
		public double Y;
		public double L;
		public double a;
		public double b;

		/// <summary>
		/// Zero is a single shared instance with mutable fields, used in place of a missing
		/// cluster.
		/// </summary>
		public static readonly PartCluster Zero = new PartCluster {
			Part = 0
			,
			Size = 0
			,
			X = 0
			,
			Y = 0
			,
			L = 0
			,
			a = 0
			,
			b = 0
		};
	}
}
