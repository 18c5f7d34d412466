namespace Gardalor.MobilePush
{
    /// <summary>
    /// Данные устройства, использовать тольок для целей отладки
    /// </summary>
    [System.GardalorSerializable, System.Serializable]
    public class MobilePushDebugAppleDeviceInfo : MobilePushDeviceInfo
    {
        /// <summary>
        /// The OS value is set in the constructor, so a deserialized object reports iOSDebug
        /// regardless of the serialized type field.
        /// </summary>
        public MobilePushDebugAppleDeviceInfo()
        {
            this.MobileOs = MobilePushOs.iOSDebug;
        }
    }
}
