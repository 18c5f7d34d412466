#region

using System;

#endregion

/// <summary>
/// Disposable writer; dispose it to release what it holds.
/// </summary>
public interface IPayloadWriter : IDisposable
{
    double GetElapsedSeconds();

    /// <param name="payload">Полезная нагрузка</param>
    /// <param name="offset">Смещение полезной нагрузки</param>
    /// <param name="count">Размер полезной нагрузки</param>
    /// <param name="copyBytesBeforeSend">
    /// True - оптимально для работы в одном потоке - байты копируются сразу при вызове
    /// False - байты копируются только непосредственно перед передачей данных по сети в отдельном потоке
    /// </param>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
