using System.Windows.Threading;

namespace Gardalor.Util
{
/// <summary>
/// DEPRECATED - протекает UI, вешается камеры (
/// </summary>
public static class DispatcherHelper
{
    /// <summary>
    /// This delegate is shared by all DoEvents calls. The exit request is queued at Background
    /// priority, so operations of higher priority already queued run before the nested frame ends.
    /// </summary>
    private static readonly DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback( ExitFrame );

    /// <summary>
    /// Функция обработки очереди диспетчера.
    /// </summary>
    /// <remarks>Выход из нее происходит принудительно после обработки всей очереди.</remarks>
    public static void DoEvents()
    {
        // Создаем новый фрейм диспетчера
        DispatcherFrame frame = new DispatcherFrame();
        // Помещаем в конец очереди запрос для выхода из фрейма
        DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.Background, exitFrameCallback, frame );
        // Запускаем фрейм...
        Dispatcher.PushFrame( frame );
        // ...фрейм запустил данную функцию...
        // ...которая устанавливает Continue = false...
        // ...и вертает управление...
        // ...что приводи к окончанию фрейма...

        // Если наша функция DoEvents не завершена...
        if ( op.Status != DispatcherOperationStatus.Completed )
            op.Abort(); // ...отменим её.
    }

    /// <summary>
    /// Вспомогательная функция, прерывающая обработку фрейма.
    /// </summary>
    private static object ExitFrame( object state )
    {
        (state as DispatcherFrame).Continue = false;
        // The return value is unused. The nested frame ends because Continue was set to false.
        return null;
    }
}
}
