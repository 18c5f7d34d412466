using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor
{
    /// <summary>
    /// A channel as plug-ins and the channel helpers read it; SecChannel is the configuration's
    /// implementation.
    /// </summary>
    public interface IChannelDescription
    {
        Guid Id { get; }
        string Name { get; }
        Guid DevTypeId { get; }
        string Ip { get; }
        bool IsDisabled { get; }
        bool IsPTZ { get; }
        bool IsSoundOn { get; }
        bool IsSoundRecOn { get; }
        bool IsTransmitSoundOn { get; }
        bool ArchiveEnabled { get; }
        bool IsUseDeviceArchive { get; }
        bool DeviceArchiveSynchronization { get; }
        DeviceStorageType DeviceStorageType { get; }
        bool IsIndexatorEnabled { get; }
        bool IsLegacyInteractiveSearchEnabled { get; }
        bool IsLegacyFaceDetectorEnabled { get; }
        List<Guid> AttachedAnalysts { get; }
        StreamTypes ArchiveStreamType { get; }
        RotationModes MainStreamRotationMode { get; }
        Dictionary<StreamTypes, CameraStreamSettings> StreamsSettings { get; }

        /// <summary>
        /// The settings of the analysts built into the camera, as JSON; null or empty when there
        /// are none.
        /// </summary>
        string CameraBuiltInAnalystSettingsJson { get; }
    }
}
