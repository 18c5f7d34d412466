/*
 * Device record whose constructor presets MobileOs to Android, so callers creating it need not set
 * the platform.
 */
namespace Gardalor.MobilePush
{
    /// <summary>
    /// Данные устройства
    /// </summary>
    [System.GardalorSerializable, System.Serializable]
    public class MobilePushAndroidDeviceInfo : MobilePushDeviceInfo
    {
        public MobilePushAndroidDeviceInfo()
        {
            this.MobileOs = MobilePushOs.Android;
        }
    }
}
