using System;

/// <summary>
/// Базовый класс сессии архива
/// </summary>
public abstract class ArchiveSessionBase : IDisposable
{
    #region Открытые поля

    /// <summary>
    /// Идентификатор сессии
    /// </summary>
    public Guid SessionId;

    /// <summary>
    /// Время создания сессии
    /// </summary>
    public DateTime CreatedAt;

    #endregion

    #region Кострукторы

    /// <summary>
    /// Конструктор базового класса
    /// </summary>
    /// <param name="createdAt">Время создания</param>
    /// <param name="sessionId">Идентификатор сессии</param>
    protected ArchiveSessionBase(DateTime createdAt, Guid sessionId)
    {
        // Both values are stored as given; the fields stay public and writable after construction.
        CreatedAt = createdAt;
        SessionId = sessionId;
    }

    #endregion

    #region Открытые методы

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public abstract void Dispose();

    #endregion
} //class ArchiveSessionBase
