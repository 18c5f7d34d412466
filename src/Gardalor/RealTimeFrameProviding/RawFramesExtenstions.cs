/*
 * Extension methods that change each frame's UndecodedRefData consumer count by one: the Add
 * variant retains, the Del variant releases.
 */
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding {
	public static class RawFramesExtenstions {
		public static void DelConsumersForIEnumerable(this IEnumerable<RawFrameWrapper> list) {
			foreach (var inst in list) {
				inst.UndecodedRefData.ReleaseConsumers(1);
			}
		}

		public static void AddConsumersForIEnumerable(this IEnumerable<RawFrameWrapper> list) {
			foreach (var inst in list) {
				inst.UndecodedRefData.RetainConsumers(1);
			}
		}
	}

}
