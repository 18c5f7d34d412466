/*
 * Geometric and grouping helpers for frame part links plus a serializable start request for
 * cross-camera tracking. GroupByProperty splits a link list into groups by a shared key, and
 * SetProperty writes one value to every member of a group, group by group. MergeAndSuppressParts
 * pools predicted and detected part rectangles, scores each by its overlap with the others, and
 * keeps the best-scoring rectangles while dropping those that overlap an already kept one too
 * much.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.ClientServer;

public static class FramePartUtilities {
	/// <summary>
	/// The top-edge midpoint is TopLeft plus half the TopLeft-to-TopRight vector.
	/// </summary>
	public static Point GetTopMidpoint( Rect rect ) {
		return rect.TopLeft + 0.5 * (rect.TopRight - rect.TopLeft);
	}

	/// <summary>
	/// Разделение списка элементов на группы по общему свойству (когда общее свойство элементов совпадает,
	/// они попадают в одну подгруппу)
	/// </summary>
	/// <typeparam name="TInstance">тип элемента списка</typeparam>
	/// <typeparam name="TProperty">тип общего свойства</typeparam>
	public static List<List<TInstance>> GroupByProperty<TInstance, TProperty>( List<TInstance> src, PropertyGetter<TInstance, TProperty> getter ) {
		// Groups keep the order in which each key first appears, so group i belongs to the i-th
		// distinct key.
		if( src == null ) return null;

		var list = new List<List<TInstance>>();
		var props = new List<TProperty>();
		foreach( var i in src ) {
			var p = getter( i );
			// Key lookup uses IndexOf with default equality over the distinct keys found so far, a
			// linear scan per element.
			var index = props.IndexOf( p );
			if( index >= 0 ) {
				list[ index ].Add( i );
			} else {
				var k = new List<TInstance> { i };
				list.Add( k );
				props.Add( p );
			}
		}
		return list;
	}

	public static List<List<FramePartLink>> GroupBySourceId( List<FramePartLink> src ) {
		return GroupByProperty( src, ( FramePartLink x ) => x.srcid );
	}

	public static List<List<FramePartLink>> GroupByTimestamp( List<FramePartLink> src ) {
		return GroupByProperty( src, ( FramePartLink x ) => x.timestmp );
	}

	/// <summary>
	/// Определяет свойство по списку элементов (значения свойств всех элементов списка инициализируются одним значением)
	/// </summary>
	/// <typeparam name="TInstance">Тип элементов коллекции</typeparam>
	/// <typeparam name="TProperty">Тип свойства</typeparam>
	public static void SetProperty<TInstance, TProperty>( List<TInstance> group, TProperty prop, PropertySetter<TInstance, TProperty> setter ) {
		// A null or empty group is a no-op.
		if( group == null || group.Count == 0 ) return;

		var count = @group.Count;
		for( var i = 0; i < count; i++ ) {
			setter( @group[ i ], prop );
		}
	}

	/// <summary>
	/// Определяет свойства по коллекции элементов (каждой группе элемнтов списка присваивается соответсвующая свойсва)
	/// </summary>
	public static void SetProperty<TInstance, TProperty>( List<List<TInstance>> grops, List<TProperty> props, PropertySetter<TInstance, TProperty> setter ) {
		// Both lists null is a no-op; only one null is an error.
		if( grops == null && props == null ) return;
		if( grops == null || props == null )
			throw new ArgumentException( "Группы не соответствуют свойствам" );

		var count = grops.Count;
		if( count != props.Count )
			throw new ArgumentException( "Количество групп не соответствуют количеству свойств" );

		// Groups and values are paired by index, so the values must be in the same order as the
		// groups, e.g. the key order produced by GroupByProperty.
		for( var i = 0; i < count; i++ ) {
			SetProperty( grops[ i ], props[ i ], setter );
		}
	}

	/// <summary>
	/// Суперпозиция двух коллеций для использования в алгоритме попарного выбора без повторений
	/// </summary>
	public static List<FramePartLink> MergeAndSuppressParts( List<FramePartLink> pseudo_actual, List<FramePartLink> real, double coef ) {
		// Candidates are the pseudo_actual links followed by the real ones, so indices below
		// pseudo_actual.Count are predicted parts.
		var candidates = new List<FramePartLink>( pseudo_actual );
		candidates.AddRange( real );
		var count = candidates.Count;
		var keptParts = new List<FramePartLink>();

		var u0 = new double[ count ];
		var d = new double[ count ];
		var g = new Rect[ count ];
		for( var i = 0; i < count; i++ ) {
			// Predicted parts get base weight 1 and detected ones 0.1, so a lone predicted box
			// scores 1 and a lone detected box scores 0.1.
			if( i < pseudo_actual.Count )
				u0[ i ] = 1;
			else
				u0[ i ] = 0.1;

			var fpl = candidates[ i ];
			g[ i ] = fpl.position;
		}

		var permut = new double[ count, count ];
		for( var i = 0; i < count; i++ ) {
			d[ i ] = u0[ i ];
			var g1 = g[ i ];
			// Each score grows by overlap area times the other box's base weight, divided by the
			// larger area. E.g. a predicted box of area 100 inside a detected box of area 200
			// gives 1 + 100*0.1/200 = 1.05 and 0.1 + 100*1/200 = 0.6 to the detected one. permut
			// keeps the symmetric overlap areas for the suppression pass.
			for( var j = i - 1; j >= 0; j-- ) {
				var compare = g[ j ];
				var inter = Rect.Intersect( g1, compare );
				var S = GetSize( inter );
				permut[ j, i ] = permut[ i, j ] = S;
				var common = Math.Max( GetSize( g1 ), GetSize( compare ) );
				d[ i ] += S * u0[ j ] / common;
				d[ j ] += S * u0[ i ] / common;
			}
		}

		// Indices come back in ascending score order, so the loop below walks from the highest
		// score down.
		var mark = SortIndicesByScore( d );
		for( var i = count - 1; i >= 0; i-- ) {
			var a = mark[ i ];
			if( a < 0 ) {
				continue;
			}
			keptParts.Add( candidates[ a ] );
			for( var j = i - 1; j >= 0; j-- ) {
				var b = mark[ j ];
				if( b < 0 ) {
					continue;
				}
				var s = Math.Min( GetSize( g[ b ] ), GetSize( g[ a ] ) );
				// A lower-scored box is dropped when its overlap with the kept box is at least
				// coef times the smaller of their two areas; e.g. coef 0.5, smaller area 100 and
				// overlap 60 drops it.
				if( permut[ a, b ] >= coef * s )
					mark[ j ] = -1;
			}
		}
		return keptParts;
	}

	private static double GetSize( Rect a ) {
		double result = 0;
		// Rect.Intersect yields Rect.Empty for disjoint boxes, whose width and height are negative
		// infinity, so the size is forced to 0 instead of their product.
		if( !a.IsEmpty ) {
			result = a.Width*a.Height;
		}
		return result;
	}

	/// <summary>
	/// Сортировка по возрастанию для алгоритма попарного выбора
	/// </summary>
	public static int[] SortIndicesByScore( double[] mark ) {
		var index = new int[ mark.Length ];
		for( var i = 0; i < index.Length; i++ ) {
			index[ i ] = i;
		}
		// Array.Sort reorders the caller's array in place and moves the indices with it: {0.3,
		// 1.2, 0.5} gives {0, 2, 1}.
		Array.Sort( mark, index );
		return index;
	}
}

namespace Gardalor.Analysis.CrossCameraTracking {
	[Serializable]
	public class CrossCameraTrackingStartRequest : MultipleObjectsRequest {
		/// <summary>
		/// OptionalField lets serialized data that lacks this field still deserialize, leaving the
		/// parameters null.
		/// </summary>
		[OptionalField]
		private readonly CrossCameraTrackingStartParameters _parameters;

		public CrossCameraTrackingStartParameters Parameters {
			get { return _parameters; }
		}

		/// <summary>
		/// The single server address is wrapped in ServerUrls for the base request.
		/// </summary>
		public CrossCameraTrackingStartRequest( string serverUrl, Guid channelId, AuthInfo authInfo,
												CrossCameraTrackingStartParameters parameters )
			: base( new ServerUrls(serverUrl), channelId, authInfo ) {
			_parameters = parameters;
		}
	}
}
