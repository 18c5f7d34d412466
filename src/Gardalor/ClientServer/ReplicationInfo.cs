using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Хранит информацию о состоянии и сроках последней репликации.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ReplicationInfo
    {
        /// <summary>
        /// Id сервера.
        /// </summary>
        private Guid serverId;

        /// <summary>
        /// Имя сервера.
        /// </summary>
        private string serverName;

        /// <summary>
        /// Значение, указывающее, можно ли запускать ручную репликацию.
        /// </summary>
        private bool isEnableManualReplication;

        /// <summary>
        /// Id сервера.
        /// </summary>
        public Guid ServerId
        { 
            get { return serverId; }
            set { serverId = value; }
        }

        /// <summary>
        /// Имя сервера.
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        /// <summary>
        /// Значение, указывающее, можно ли запускать ручную репликацию.
        /// </summary>
        public bool IsEnableManualReplication
        {
            get { return isEnableManualReplication; }
            set { isEnableManualReplication = value; }
        }

        /// <summary>
        /// Время последнего запуска репликации
        /// </summary>
        public DateTime LastReplicationLaunchTime;

        /// <summary>
        /// Дата последней реплицированной записи
        /// </summary>
        public DateTime LastReplicationFrameTime;

        /// <summary>
        /// Дата первой не реплицированной записи
        /// </summary>
        public DateTime FirstReplicationFrameTime;

        /// <summary>
        /// Скорость записи данных в архив в МБайтах в секунду
        /// </summary>
        public double SaveSpeedMBytesPerSecond;

        /// <summary>
        /// Скорость репликации данных в МБайтах в секунду
        /// </summary>
        public double ReplicationSpeedMBytesPerSecond;

        /// <summary>
        /// Коэффициент уменьшения размера данных за счет репликации. Например, если реплицированные данные
        /// занимают 1/3 грубых данных, то этот параметр = 3
        /// </summary>
        public double ReplicationK;

        /// <summary>
        /// Настройки репликации, планировщик репликации
        /// </summary>
        private ReplicationSheduler replicationSheduler;

        /// <summary>
        /// Статус репликации
        /// </summary>
        public ReplicationOperationStatus ReplicationOperaStatus; 

        /// <summary>
        /// Информация о состоянии репликации для каждого хранилища
        /// </summary>
        public Dictionary<Guid, ArchiveServerInfo> ReplicationServerInfoMap; // ключ - Id сервера ActiveVision

        /// <summary>
        /// Настройки репликации, планировщик репликации
        /// </summary>
        public Gardalor.Config.ReplicationSheduler ReplicationSheduler
        {
            get
            {
                return replicationSheduler;
            }

            set
            {
                // The setter stores a deep copy made by re-serialization, so later changes to the
                // passed object do not affect this instance; the getter returns the stored copy
                // itself.
                if (value == null)
                {
                    replicationSheduler = null;
                }
                else
                {
                    // The copy helper may return null, so the property can be null even after a
                    // non-null value was assigned.
                    replicationSheduler = ObjectCloner.GetDeepCopyViaReSerializationDangerousWithNullableReturn<Gardalor.Config.ReplicationSheduler>(value);
                }
            }
        }
    }
}
