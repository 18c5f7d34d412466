using System;
using System.Runtime.Serialization;

namespace Gardalor.DecodingProviding
{
    /// <summary>
    /// Исключение, которое выбрасывается при ошибке доступа к разделяемой памяти
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SharedMemoryAccessException : Exception
    {
        /// <summary>
        /// Создает исключение
        /// </summary>
        public SharedMemoryAccessException()
        {
        }

        /// <summary>
        /// Создает исключение со строкой сообщения об ошибке
        /// </summary>
        /// <param name="message">Строка сообщения об ошибке</param>
        public SharedMemoryAccessException(string message) : base(message)
        {
        }

        /// <summary>
        /// Создает исключение со строкой сообщения об ошибке и ссылкой на внутреннее
        /// исключение, которое является причиной наступления данного исключения
        /// </summary>
        /// <param name="message">Строка сообщения об ошибке</param>
        /// <param name="inner">Ссылка на внутреннее исключение, которое явилось причиной наступления данного исключения</param>
        public SharedMemoryAccessException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Создает исключение trh потоком и контекстом, цель который заключается в том,
        /// чтобы сохранить данные для последующей десериализации
        /// </summary>
        /// <param name="info">Поток, содержащий данные объекта, для последующей десериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected SharedMemoryAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
