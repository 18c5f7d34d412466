/*
 * Immutable pair of flags: whether a config storage is active and whether its address is wrong.
 * Because the constructor is private, code outside the class gets values only through the three
 * predefined instances.
 */
using System;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Класс для хранения информации о состоянии ConfigStorage и корректности его адреса
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StorageStatus : IEquatable<StorageStatus>
    {
        public bool IsActive { get; }

        public bool StorageUrlIsWrong { get; }

        public static readonly StorageStatus Active = new StorageStatus(true, false);
        public static readonly StorageStatus NonActive = new StorageStatus(false, false);
        public static readonly StorageStatus ActiveInCorrectStorageUrl = new StorageStatus(true, true);

        private StorageStatus(bool isActive, bool storageUrlIsWrong = false)
        {
            IsActive = isActive;
            StorageUrlIsWrong = storageUrlIsWrong;
        }

        /// <summary>
        /// Compares both flags by value, so a deserialized copy of Active still equals
        /// StorageStatus.Active even though it is a different object. A null argument gives false.
        /// </summary>
        public bool Equals(StorageStatus other)
        {
            if (other == null)
            {
                return false;
            }
            if (StorageUrlIsWrong != other.StorageUrlIsWrong)
            {
                return false;
            }
            if (IsActive != other.IsActive)
            {
                return false;
            }
            return true;
        }
    }
}
