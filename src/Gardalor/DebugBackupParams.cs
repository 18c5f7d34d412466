/*
 * Serializable debug settings for backup cleanup, with deletion off and a 4096 MB folder limit by
 * default. Both fields are OptionalField, so serialized data without them still deserializes.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    [GardalorSerializable]
    [Serializable]
    public class DebugBackupParams
    {
        public bool EnableBackupDeletion { get { return _enableBackupDeletion; } set { _enableBackupDeletion = value; } }
        public int MaxBackupFolderSizeMb { get { return _maxBackupFolderSizeMb; } set { _maxBackupFolderSizeMb = value; } }

        public DebugBackupParams()
        {
            EnableBackupDeletion = false;
            MaxBackupFolderSizeMb = 4096;
        }

        [OptionalField]
        bool _enableBackupDeletion;
        [OptionalField]
        int _maxBackupFolderSizeMb;
    }
}
