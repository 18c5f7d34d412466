/*
 * Disposable holder of a reusable T, which must be fillable from TInfo and creatable with new;
 * TryFill reports whether filling succeeded.
 */
namespace Gardalor
{
    using System;
    using Gardalor.RealTimeFrameProviding;

    public interface IReusable<out T, in TInfo>: IDisposable
    where T : class, IFillable<TInfo>, IDisposable, new() {
        bool TryFill(TInfo filledData);
        T GetData();
    }
}
