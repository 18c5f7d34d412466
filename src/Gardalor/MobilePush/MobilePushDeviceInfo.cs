using System.Xml.Serialization;

namespace Gardalor.MobilePush
{
    /// <summary>
    /// Данные устройства
    /// </summary>
    [System.GardalorSerializable, System.Serializable]
    [XmlInclude(typeof(MobilePushAppleDeviceInfo))]
    [XmlInclude(typeof(MobilePushDebugAppleDeviceInfo))]
    [XmlInclude(typeof(MobilePushAndroidDeviceInfo))]
    public abstract class MobilePushDeviceInfo
    {
        /// <summary>
        /// Операционная система смартфона
        /// </summary>
        public MobilePushOs MobileOs { get; set; }

        /// <summary>
        /// Токен устройства
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Идентификатор устройтсва
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Имя устройства
        /// </summary>
        public string DeviceName { get; set; }
    }
}
