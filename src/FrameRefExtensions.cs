using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

public static class FrameRefExtensions {
    /// <summary>
    /// Получить следующий индекс полностью независимого фрейма с заданного индекса
    /// </summary>
    /// <param name="collection">Коллекция кадров</param>
    /// <param name="fromWhich">С какого номера начинать</param>
    /// <returns>Позиция кадра</returns>
    public static int GetNextIndependentVideoFrame(this ICollection<FrameRef> collection, int fromWhich) {
        for (int i = fromWhich; i < collection.Count; i++) {
            // ElementAt on an ICollection may scan from the start on every step, which makes the
            // loop quadratic.
            FrameRef frameRef = collection.ElementAt(i);

            if (frameRef != null && frameRef.FrameWrapper.IsVideoFrame()) {
                // A video frame with no previous frame id decodes without reference to any other
                // frame.
                if (!frameRef.FrameWrapper.PrevFrameId.HasValue) {
                    return i;
                }
            }
        }

        return -1;
    }
}
