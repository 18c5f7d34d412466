using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

public static class FrameCollectionExtensions
{
    /// <summary>
    /// Возвращает индекс первого независимого кадра, начиная с заданного.
    /// Если независимых кадров не найдено, возвращает -1.
    /// </summary>
    public static int GetNextIndependentVideoFrame(this ICollection<FrameRef> collection, int fromWhich) {
        // ElementAt on a collection without an index makes each step linear, so long scans cost
        // quadratic time.
        for(int i = fromWhich; i < collection.Count; i++) {
            FrameRef frameRef = collection.ElementAt(i);
            // Null entries and non-video frames are skipped.
            if(frameRef != null && frameRef.FrameWrapper.IsVideoFrame()) {
                // An independent frame is one with no previous frame id.
                if(!frameRef.FrameWrapper.PrevFrameId.HasValue) {
                    return i;
                }
            }
        }

        return -1;
    }
}
