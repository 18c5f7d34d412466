/*
 * Presents one SecChannel configuration entry through IChannelDescription as a read-only view.
 * Every property reads the wrapped channel when it is called, so values reflect the current state
 * of that SecChannel object. Some interface members are implemented explicitly. The explicit IsPTZ
 * and Ip return the same values as the public IsPtz and IpAndPort. The explicit AttachedAnalysts
 * hands out the channel's own list, while the public one wraps that list read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Gardalor.Config
{
    /// <summary>
    /// Реализует информацию для камеры/channel в структуре дерева объектов в конфигурационном файле Config.xml.
    /// </summary>
    public class SecChannelDescription : IChannelDescription
    {
        /// <summary>
        /// The wrapped configuration entry, set once by the constructor and never null afterward.
        /// </summary>
        readonly SecChannel _secChannel;

        /// <summary>
        ///  Создание экземпляра SecChannelDescription.
        /// </summary>
        /// <param name="channel">Инстанция информации канала.</param>
        public SecChannelDescription(SecChannel channel)
        {
            // Rejecting null here lets every getter dereference the channel without checks.
            if (channel == null)
                throw new ArgumentNullException("channel");

            _secChannel = channel;
        }

        #region IChannelInfo Members

        ///<inheritdoc/>
        public Guid Id
        {
            // Identity comes straight from the channel, so two descriptions of the same SecChannel
            // report the same Id.
            get { return _secChannel.Id; }
        }

        ///<inheritdoc/>
        public string Name
        {
            get { return  _secChannel.Name; } 
        }

        ///<inheritdoc/>
        public bool IsUseDeviceArchive
        {
            get { return _secChannel.IsUseDeviceArchive; }
        }

        ///<inheritdoc/>
        public bool UseAlternativeStream
        {
            get { return _secChannel.UseAlternativeStream; }
        }

        ///<inheritdoc/>
        public bool UseDeinterlacing
        {
            get { return _secChannel.UseDeinterlacing; }
        }

        ///<inheritdoc/>
        public bool IsUseAlternativeDecoder
        {
            // It is compared with true so that, for a nullable source, null reads as false.
            get { return _secChannel.IsUseAlternativeDecoder == true; }
        }

        ///<inheritdoc/>
        public Guid DevTypeId
        {
            get { return _secChannel.DevTypeId; }
        }

        ///<inheritdoc/>
        public bool DeviceArchiveSynchronization
        {
            get { return _secChannel.DeviceArchiveSynchronization; }
        }

        ///<inheritdoc/>
        public DeviceStorageType DeviceStorageType
        {
            // The enum value is passed through without mapping.
            get { return _secChannel.DeviceStorageType; }
        }

        ///<inheritdoc/>
        public bool ArchiveEnabled
        {
            get { return _secChannel.ArchiveEnabled; }
        }

        ///<inheritdoc/>
        public bool IsIndexatorEnabled
        {
            get { return _secChannel.IsIndexatorEnabled; }
        }

        ///<inheritdoc/>
        public bool IsInteractiveSearchEnabled
        {
            get { return _secChannel.IsInteractiveSearchEnabled; }
        }

        ///<inheritdoc/>
        public bool IsDisabled
        {
            get { return _secChannel.IsDisabled; }
        }

        ///<inheritdoc/>
        public int AnalyzeTemp
        {
            // The integer is returned unchanged; no range is enforced here.
            get { return _secChannel.AnalyzeTemp; }
        }

        ///<inheritdoc/>
        public bool IsFaceDetectorEnabled
        {
            get { return _secChannel.IsFaceDetectorEnabled; }
        }

        ///<inheritdoc/>
        public string OptionalDeviceName
        {
            // This is computed by a method on the channel on every read and is not stored here.
            get { return _secChannel.GetOptionalDeviceName(); }
        }

        ///<inheritdoc/>
        public bool IsPtz
        {
            // The same value is also exposed through the explicit IChannelDescription.IsPTZ.
            get { return _secChannel.IsPTZ; }
        }

        ///<inheritdoc/>
        public bool IsSoundOn
        {
            get { return _secChannel.IsSoundOn; }
        }

        ///<inheritdoc/>
        public bool IsSoundRecOn
        {
            get { return _secChannel.IsSoundRecOn; }
        }

        ///<inheritdoc/>
        public bool IsTransmitSoundOn
        {
            get { return _secChannel.IsTransmitSoundOn; }
        }

        ///<inheritdoc/>
        public string IpAndPort
        {
            // Returns the channel's Ip value unchanged; nothing is appended or parsed here.
            get { return _secChannel.Ip; }
        }

        ///<inheritdoc/>
        public ReadOnlyCollection<Guid> AttachedAnalysts
        {
            // A new ReadOnlyCollection wrapper is made on each read. It views the channel's list
            // rather than copying it, so later changes to that list show through, but callers
            // cannot add or remove items through it.
            get { return new ReadOnlyCollection<Guid>(_secChannel.AttachedAnalysts); }
        }

        ///<inheritdoc/>
        public RotationModes MainStreamRotationMode
        {
            get { return _secChannel.MainStreamRotationMode; }
        }

        ///<inheritdoc/>
        public RotationModes AlternativeStreamRotationMode
        {
            // Maps to the channel's AltStreamRotationMode.
            get { return _secChannel.AltStreamRotationMode; }
        }

        ///<inheritdoc/>
        public StreamTypes ArchiveStreamType
        {
            get { return _secChannel.ArchiveStreamType; }
        }

        /// <summary>
        /// The explicit members below can be reached only through an IChannelDescription reference.
        /// </summary>
        string IChannelDescription.Ip => _secChannel.Ip;
        bool IChannelDescription.IsPTZ => _secChannel.IsPTZ;
        /// <summary>
        /// The legacy interactive-search and face-detector flags are exposed only through the
        /// interface, not as public properties.
        /// </summary>
        bool IChannelDescription.IsLegacyInteractiveSearchEnabled => _secChannel.IsLegacyInteractiveSearchEnabled;
        bool IChannelDescription.IsLegacyFaceDetectorEnabled => _secChannel.IsLegacyFaceDetectorEnabled;
        /// <summary>
        /// Unlike the public property, this returns the live list, so interface callers can change
        /// the channel's attached analysts.
        /// </summary>
        List<Guid> IChannelDescription.AttachedAnalysts => _secChannel.AttachedAnalysts;
        /// <summary>
        /// The settings dictionary is returned as is, without a copy.
        /// </summary>
        Dictionary<StreamTypes, CameraStreamSettings> IChannelDescription.StreamsSettings => _secChannel.StreamsSettings;
        /// <summary>
        /// The JSON text is passed through unparsed.
        /// </summary>
        string IChannelDescription.CameraBuiltInAnalystSettingsJson => _secChannel.CameraBuiltInAnalystSettingsJson;

        #endregion
    }
}
