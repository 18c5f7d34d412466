using System;

namespace Gardalor.NewArchive
{
    /// <summary>
    /// Предоставляет доступ к медийным данным архива.
    /// Метод поиска кадра на заданную временную точку, с
    /// использованием параметров поиска (предыдущий, следующий, ближайший).
    /// Чтение кадров, с учетом параметров чтения.
    /// </summary>
    /// <typeparam name="T">Класс медийных данных кадра</typeparam>
    public interface IMediaStreamBase<out T> : IDisposable where T : class
    {
        /// <summary>
        /// Status can report end of archive alongside the returned frames.
        /// </summary>
        T[] Read(MediaReadParams readParams, out MediaStreamStatuses status);
    }
}
