using System;
using System.Runtime.Serialization;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Options for the archive read/write semaphore. Fields are optional so that older serialized
    /// settings still load.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class SemaphoreOptions
    {
        /// <summary>
        /// Режим работы семафора: true - потоки могут читать из архива не дожидаясь завершения записи, 
        /// false - потоки ждут завершения записи в архив, чтобы приступить к чтению.
        /// </summary>
        [OptionalField]
        public bool Enable = false;
        /// <summary>
        /// Максимальное число одновременно читающих потоков. 
        /// </summary>
        [OptionalField]
        public int MaxReadCount;
        /// <summary>
        /// Таймаут ожидания конца записи, через который поток из архива будет считать, что с записью что-то пошло не так
        /// и закроет соединение с архивом. 
        /// </summary>
        [OptionalField]
        public int TimeOutMs;

        /// <summary>
        /// Получить настройки семафора по умолчанию.
        /// </summary>
        /// <returns> Режим работы семафора по умолчанию: семафор выключен, максимальное число 
        /// параллельно читающих потоков = 1000, таймаут, после которого поток будет считать, что запись завершена = 60 секунд.</returns>
        public static SemaphoreOptions GetDefaultOptions()
        {
            // These are the defaults: disabled, 1000 readers and a 60000 ms timeout.
            return new SemaphoreOptions { Enable = false, MaxReadCount = 1000, TimeOutMs = 60 * 1000 };
        }
    }
}
