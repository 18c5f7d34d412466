/*
 * Device record whose constructor presets MobileOs to Ios, so callers need not set the platform.
 */
namespace Gardalor.MobilePush
{
    /// <summary>
    /// Данные устройства
    /// </summary>
    [System.GardalorSerializable, System.Serializable]
    public  class MobilePushAppleDeviceInfo : MobilePushDeviceInfo
    {
        public MobilePushAppleDeviceInfo()
        {
            this.MobileOs = MobilePushOs.Ios;
        }
    }
}
