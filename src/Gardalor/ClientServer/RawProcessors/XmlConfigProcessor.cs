using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Gardalor.Config;

namespace Gardalor.ClientServer.RawProcessors
{
    /// <summary>
    /// Структура данных о канале, которые сервер высылает клиенту для представления конфигурации
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ChannelInfo")]
    public class XmlChannelInfo
    {
        /// <summary>
        /// Backing fields for the serialized properties. The XmlAttribute names below are what
        /// clients read, so renaming a property is safe but changing an attribute name changes the
        /// wire format.
        /// </summary>
        private Guid id;
        private string name;
        private string description;
        /// <summary>
        /// Краткая информация об устройстве
        /// </summary>
        private string deviceInfo;
        private Guid attachedToServer;
        private bool isDisabled;
        private bool isSoundOn;
        private bool isArchivingEnabled;
        private bool isSoundArchivingEnabled;
        /// <summary>
        /// Вещание разрешено
        /// </summary>
        private bool allowedRealtime;
        /// <summary>
        /// Архив разрешен
        /// </summary>
        private bool allowedArchive;
        private bool isPtzOn;
        private bool isTransmitSoundOn;
        private string archiveMode;

        /// <summary>
        /// Serialized as the Streams element. The main stream always comes first, and the
        /// alternative stream follows only when it is used.
        /// </summary>
        private List<XmlStreamInfo> streams;

        /// <summary>
        /// Идентификатор канала
        /// </summary>
        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Наименование канала
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Описание канала
        /// </summary>
        [XmlAttribute("Description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// Краткая информация об устройстве
        /// </summary>
        [XmlAttribute("DeviceInfo")]
        public string DeviceInfo
        {
            get { return deviceInfo; }
            set { deviceInfo = value; }
        }
        /// <summary>
        /// Id of the server this channel is bound to. It matches an XmlServerInfo.Id in the same
        /// config.
        /// </summary>
        [XmlAttribute("AttachedToServer")]
        public Guid AttachedToServer
        {
            get { return attachedToServer; }
            set { attachedToServer = value; }
        }
        /// <summary>
        /// Запрещено или нет воспроизведение данного канала
        /// </summary>
        [XmlAttribute("IsDisabled")]
        public bool IsDisabled
        {
            get { return isDisabled; }
            set { isDisabled = value; }
        }
        /// <summary>
        /// Включено воспроизведение звука или нет
        /// </summary>
        [XmlAttribute("IsSoundOn")]
        public bool IsSoundOn
        {
            get { return isSoundOn; }
            set { isSoundOn = value; }
        }
        /// <summary>
        /// Включена запись архива или нет
        /// </summary>
        [XmlAttribute("IsArchivingEnabled")]
        public bool IsArchivingEnabled
        {
            get { return isArchivingEnabled; }
            set { isArchivingEnabled = value; }
        }

        /// <summary>
        /// Включена запись звука или нет
        /// </summary>
        [XmlAttribute("IsSoundArchivingEnabled")]
        public bool IsSoundArchivingEnabled
        {
            get { return isSoundArchivingEnabled; }
            set { isSoundArchivingEnabled = value; }
        }

        /// <summary>
        /// Вещание разрешено
        /// </summary>
        [XmlAttribute("AllowedRealtime")]
        public bool AllowedRealtime
        {
            get { return allowedRealtime; }
            set { allowedRealtime = value; }
        }
        /// <summary>
        /// Архив разрешен
        /// </summary>
        [XmlAttribute("AllowedArchive")]
        public bool AllowedArchive
        {
            get { return allowedArchive; }
            set { allowedArchive = value; }
        }
        /// <summary>
        /// Есть PTZ генератор или нет
        /// </summary>
        [XmlAttribute("IsPtzOn")]
        public bool IsPtzOn
        {
            get { return isPtzOn; }
            set { isPtzOn = value; }
        }
        /// <summary>
        /// Есть ли устройство вывода звука или нет
        /// </summary>
        [XmlAttribute("IsTransmitSoundOn")]
        public bool IsTransmitSoundOn
        {
            get { return isTransmitSoundOn; }
            set { isTransmitSoundOn = value; }
        }
        /// <summary>
        /// Режим архива
        /// </summary>
        [XmlAttribute("ArchiveMode")]
        public String ArchiveMode
        {
            get { return archiveMode; }
            set { archiveMode = value; }
        }
       

        /// <summary>
        /// XmlSerializer writes one StreamInfo element per entry. If the list is null, the Streams
        /// element is left out.
        /// </summary>
        [XmlArray("Streams")]
        public List<XmlStreamInfo> Streams
        {
            get { return streams; }
            set { streams = value; }
        }
        /// <summary>
        /// Holds the enum name as text, produced by ToString on the channel definition.
        /// </summary>
        [XmlAttribute("ArchiveStreamType")]
        public string ArchiveStreamType { get; set; }
    }

    /// <summary>
    /// Структура, содержащая данные о сервере, которые сервер высылает клиенту для представления конфигурации
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ServerInfo")]
    public class XmlServerInfo
    {
        private Guid id;
        private string name;
        private string url;
        private string connectionUrl;

        /// <summary>
        /// Идентификатор сервера
        /// </summary>
        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Имя сервера (не обязательно уникально)
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Что-то, по чему можно соединиться с сервером (сейчас, видимо, IP адрес или доменное имя).
        /// Например, 192.168.0.1:8800. 
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        /// <summary>
        /// Предпочитаемая строка подключения к серверу. Используется клиентом при его соединении с сервером 
        /// Задается на сервере на закладке Основные как публичный адрес. 
        /// </summary>
        [XmlAttribute("ConnectionUrl")]
        public string ConnectionUrl
        {
            get { return connectionUrl; }
            set { connectionUrl = value; }
        }
    }

    /// <summary>
    /// One video stream of a channel. The enum attributes are serialized by member name, so
    /// renaming an enum member changes what clients receive.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "StreamInfo")]
    public class XmlStreamInfo
    {
        private StreamTypes streamType;
        private VideoStreamFormats streamFormat;
        private RotationModes rotationMode;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to deserialize. Removing it
        /// breaks reading StreamInfo.
        /// </summary>
        public XmlStreamInfo()
        {
            
        }

        /// <summary>
        /// Used by the builder, which takes all three values from the channel definition.
        /// </summary>
        public XmlStreamInfo(StreamTypes streamType, VideoStreamFormats streamFormat, RotationModes rotationMode)
        {
            this.streamType = streamType;
            this.streamFormat = streamFormat;
            this.rotationMode = rotationMode;
        }

        /// <summary>
        /// Тип потока: FreeStyle, MxPeg, MJpeg
        /// </summary>
        [XmlAttribute("StreamType")]
        public StreamTypes StreamType
        {
            get { return streamType; }
            set { streamType = value; }
        }
        /// <summary>
        /// Тип формата потока: 1 - RGB24, 2 - RGB32, 3 - RGB555, 4 - RGB565, 5 - YUY2, 6 - YV12, 7 - MJpeg, 9 - Original, 10 - Info
        /// </summary>
        [XmlAttribute("StreamFormat")]
        public VideoStreamFormats StreamFormat
        {
            get { return streamFormat; }
            set { streamFormat = value; }
        }
        [XmlAttribute("RotationMode")]
        public RotationModes RotationMode
        {
            get { return rotationMode; }
            set { rotationMode = value; }
        }
    }

    /// <summary>
    /// Настройки мобильного сервера и прокси
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "MobileServerInfo")]
    public class XmlMobileServerInfo
    {
        /// <summary>
        /// Filled by the builder. When gateway settings are missing, the flags are false and the
        /// port falls back to 8089.
        /// </summary>
        private bool isEnabled;
        private bool isProxyEnabled;
        private bool _isMobilePushEnabled;
        private int port;
        private bool usePFrames;
        /// <summary>
        /// A value of 0 means no limit was set in the gateway settings.
        /// </summary>
        private int fpsLimit;
        /// <summary>
        /// Each resolution is ToString of the setting, or an empty string when the setting is null.
        /// </summary>
        private string lowResolution;
        private string middleResolution;
        private string highResolution;

        /// <summary>
        /// Доступность шлюза для подключений
        /// </summary>
        [XmlAttribute("IsEnabled")]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        /// <summary>
        /// Доступность прокси для подключений
        /// </summary>
        [XmlAttribute("IsProxyEnabled")]
        public bool IsProxyEnabled
        {
            get { return isProxyEnabled; }
            set { isProxyEnabled = value; }
        }
        /// <summary>
        /// Доступность Mobil Push
        /// </summary>
        [XmlAttribute("IsMobilePushEnabled")]
        public bool IsMobilePushEnabled
        {
            get { return _isMobilePushEnabled; }
            set { _isMobilePushEnabled = value; }
        }
        [XmlAttribute("Port")]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        [XmlAttribute("UsePFrames")]
        public bool UsePFrames
        {
            get { return usePFrames; }
            set { usePFrames = value; }
        }
        [XmlAttribute("FpsLimit")]
        public int FpsLimit
        {
            get { return fpsLimit; }
            set { fpsLimit = value; }
        }
        [XmlAttribute("LowResolution")]
        public string LowResolution
        {
            get { return lowResolution; }
            set { lowResolution = value; }
        }
        [XmlAttribute("MiddleResolution")]
        public string MiddleResolution
        {
            get { return middleResolution; }
            set { middleResolution = value; }
        }
        [XmlAttribute("HighResolution")]
        public string HighResolution
        {
            get { return highResolution; }
            set { highResolution = value; }
        }

        /// <summary>
        /// Filled in the order high, middle, low. Entries may be null when a setting is missing.
        /// </summary>
        private List<GatewayResolution> resolutions;

        [XmlArray("Resolutions")]
        public List<GatewayResolution> Resolutions
        {
            get { return resolutions; }
            set { resolutions = value; }
        }
    }

    /// <summary>
    /// Настройки RtspServer.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "RtspServerInfo")]
    public class XmlRtspServerInfo
    {
        /// <summary>
        /// When server settings are missing, IsEnabled and IsMjpegEnabled are false and TcpPort is
        /// 554.
        /// </summary>
        private bool isEnabled;
        private int _tcpPort;
        private bool _isMjpegEnabled;

        /// <summary>
        /// Доступность сервера для подключений
        /// </summary>
        [XmlAttribute("IsEnabled")]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        [XmlAttribute("TcpPort")]
        public int TcpPort
        {
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }

        [XmlAttribute("IsMjpegEnabled")]
        public bool IsMjpegEnabled
        {
            get { return _isMjpegEnabled; }
            set { _isMjpegEnabled = value; }
        }
    }
}
