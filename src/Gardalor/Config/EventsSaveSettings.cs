using System;
using System.IO;

namespace Gardalor.Config
{
    /// <summary>
    /// Where the events database is stored, and the connection data for a remote database server.
    /// </summary>
    [GardalorSerializable]
    [Serializable()]
    public class EventsSaveSettings
    {
        /// <summary>
        /// Тип размещения архива
        /// </summary>
        private EventsStorageLocationType eventsStorageLocationType;
        public EventsStorageLocationType EventsStorageLocationType
        {
            get { return eventsStorageLocationType; }
            set { eventsStorageLocationType = value; }
        }

        /// <summary>
        /// Какой вариант использовать в случае невозможности сохранить в текущем варианте
        /// (например, был локальный путь и вдруг сгорел локальный диск)
        /// </summary>
        private NotWithArchiveStorageLocation notWithArchiveStorageLocation;
        /// <summary>
        /// Fallback used when events cannot be saved in the chosen location, for example when the
        /// local disk fails.
        /// </summary>
        public NotWithArchiveStorageLocation NotWithArchiveStorageLocation
        {
            get { return notWithArchiveStorageLocation; }
            set { notWithArchiveStorageLocation = value; }
        }

        /// <summary>
        /// Путь на локальном компьютере для сохранения архива
        /// </summary>
        private string localComputerPath = Path.Combine(@"C:\", MacroscopPaths.ArchiveFolderName, "EventsDatabase");
        /// <summary>
        /// Built with Path.Combine. For example, a folder name "A" gives C:\A\EventsDatabase.
        /// </summary>
        public string LocalComputerPath
        {
            get { return localComputerPath; }
            set { localComputerPath = value; }
        }

        /// <summary>
        /// Сетевой путь для сохранения архива.
        /// </summary>
        private string remoteComputerPath = @"";
        public string RemoteComputerPath
        {
            get { return remoteComputerPath; }
            set { remoteComputerPath = value; }
        }

        /// <summary>
        /// Адрес компьютера, на котором стоит сервер архива Firebird.
        /// </summary>
        private string remoteComputerAdress = @"127.0.0.1";
        /// <summary>
        /// Defaults to the loopback address, that is, this same computer.
        /// </summary>
        public string RemoteComputerAdress
        {
            get { return remoteComputerAdress; }
            set { remoteComputerAdress = value; }
        }

        /// <summary>
        /// Порт подключения сетевого архива
        /// </summary>
        private string remoteComputerPort = "3050";
        /// <summary>
        /// Kept as a string, so no numeric range is enforced here. 3050 is the standard Firebird
        /// port.
        /// </summary>
        public string RemoteComputerPort
        {
            get { return remoteComputerPort; }
            set { remoteComputerPort = value; }
        }

        /// <summary>
        /// Логин подключения сетевого архива
        /// </summary>
        private string remoteComputerUser = "SYSDBA";
        public string RemoteComputerUser
        {
            get { return remoteComputerUser; }
            set { remoteComputerUser = value; }
        }

        /// <summary>
        /// Пароль с подключения сетевого архива
        /// </summary>
        private string remoteComputerPassword = "masterkey";
        public string RemoteComputerPassword
        {
            get { return remoteComputerPassword; }
            set { remoteComputerPassword = value; }
        }
    }
}
