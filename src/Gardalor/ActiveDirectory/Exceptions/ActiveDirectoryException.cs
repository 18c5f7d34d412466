using System;

namespace Gardalor.ActiveDirectory.Exceptions
{
    /// <summary>
    /// Базовый класс для исключений Active Directory
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class ActiveDirectoryException : Exception
    {
        /// <summary>
        /// Локализованное сообщение исключения для отображения пользователю
        /// </summary>
        public abstract string LocalizedMessage { get; }

        /// <summary>
        /// Subclasses must supply LocalizedMessage; Message keeps the technical text for logs.
        /// </summary>
        protected ActiveDirectoryException(string message, Exception innerException)
            : base(message, innerException) { }

        protected ActiveDirectoryException(string message) : base(message) { }
    }
}
