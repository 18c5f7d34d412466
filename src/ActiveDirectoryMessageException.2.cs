using Gardalor.ActiveDirectory.Exceptions;
using System;

/// <summary>
/// Исключение при работе с каталогом Active Directory.
/// </summary>
public class ActiveDirectoryMessageException : ActiveDirectoryException
{
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="message">Сообщение об ошибке (внутренняя информация для разработчиков).</param>
    /// <param name="innerException">Исключение, вызвавшее данное исключение.</param>
    public ActiveDirectoryMessageException(string message, Exception innerException)
        : base(message, innerException) { }

    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="message">Сообщение об ошибке (внутренняя информация для разработчиков).</param>
    public ActiveDirectoryMessageException(string message)
        : base(message) { }
}
