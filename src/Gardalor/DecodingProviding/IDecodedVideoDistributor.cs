using Gardalor.Core;
using Gardalor.DirectView.Base;
using System;

namespace Gardalor.DecodingProviding
{
    /// <summary>
    /// Covariant in TFrame, so a distributor of a derived frame type can stand in for a base one.
    /// </summary>
    public interface IDecodedVideoDistributor<out TFrame> : IDisposable
        where TFrame : IFrameReference
    {
        event Action<Gardalor.DecodingSystem.DecodedFrameStatus, TFrame> FrameDecoded;

        /// <summary>
        /// Cобытие, сигнализирующее об ошибке декодирования / копирования RGB-кадра в декодере.
        /// В этом случае RGB-кадр будет предоставлен обработчиком на следующем вызове Update,
        /// только если новый кадр будет успешно продекодирован и скопирован.
        /// Используется для захвата этого события дополнительной дистрибьюцией RGB-кадров
        /// (например, для торговых роутеров).
        /// </summary>
        event Action FrameDecodedWithError;
        Guid SubscriberId { get; }
    }
}
