using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gardalor.Util.TaskUtility
{
/// <summary>
/// Обертка для работы методов расширения TaskCompletionSource
/// Дает возможность не писать лишнего кода при работе с методами расширения
/// </summary>
public static class TaskCompletionSourseExtention
{
    /// <summary>
    /// Метод ожидания исполнения TaskCompletionSource
    /// </summary>
    public static async Task<T> WaitAsync<T>( this TaskCompletionSource<T> taskCompletionSource, int timeoutMs )
    {
        // The timeout starts counting at creation. When it fires, the source itself is cancelled,
        // so every awaiter of its task gets TaskCanceledException.
        var ctx = new CancellationTokenSource( timeoutMs );
        CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
        try
        {
            ctr = ctx.Token.Register( () => taskCompletionSource.TrySetCanceled() );
            return await taskCompletionSource.Task;
        }
        finally
        {
            // Disposing the registration first unhooks the callback before its token source goes
            // away. A default registration disposes as a no-op.
            ctr.Dispose();
            ctx.Dispose();
        }
    }
}
}
