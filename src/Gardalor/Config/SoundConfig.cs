/*
 * Holds serializable sound settings: whether sound plays only for the active channel, an optional
 * preferred device id, and an output sound button mode, each behind a plain property.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class SoundConfig
    {
        /// <summary>
        /// Every field is optional, so a stream lacking any of them still deserializes, leaving
        /// false, null (no preferred device) or the enum's default value.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private bool playSoundOnlyForActiveChannel = false;

        [System.Runtime.Serialization.OptionalField]
        private Guid? preferedDeviceId;

        [System.Runtime.Serialization.OptionalField]
        private OutputSoundButtonMode outputSoundButtonMode;

        public bool PlaySoundOnlyForActiveChannel { get { return this.playSoundOnlyForActiveChannel; } set { this.playSoundOnlyForActiveChannel = value; } }
        public Guid? PreferedDeviceId { get { return this.preferedDeviceId; } set { this.preferedDeviceId = value; } }
        public OutputSoundButtonMode OutputSoundButtonMode { get { return this.outputSoundButtonMode; } set { this.outputSoundButtonMode = value; } }
    }
}
