using System;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    /// <summary>
    /// RTSP streaming server options.
    /// </summary>
    [GardalorSerializable]
    [Serializable()]
    public class RTSPServerSettings
    {

        /// <summary>
        /// Определяет быть запущенным сервер или нет
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// Порт для приема RTSP запросов
        /// </summary>
        private int rtspPort = 554;
        /// <summary>
        /// 554 is the standard RTSP port.
        /// </summary>
        public int Port
        {
            get { return rtspPort; }
            set { rtspPort = value; }
        }

        /// <summary>
        /// Не используйте данное поле с 26.03.2015. Теперь HTTP подключения обрабатываются на TCP порте.
        /// </summary>
        [Obsolete("Не используйте данное поле с 26.03.2015. Теперь HTTP подключения обрабатываются на TCP порте.")]
        private int rtspTunnelingPort = 0;

        /// <summary>
        /// Отвечать ли на запросы MJPEG
        /// </summary>
        [OptionalField]
        private bool _isMjpegEnabled = true;
        public bool IsMjpegEnabled
        {
            get { return _isMjpegEnabled; }
            set { _isMjpegEnabled = value; }
        }

        /// <summary>
        /// Any nonzero tunneling port in saved data forces the server back on and clears the field,
        /// so the repair happens once. It is not repeated after the next save.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (rtspTunnelingPort != 0)
            {
                //исправляем ошибочно задизайбленный rtsp/http
                rtspTunnelingPort = 0;
                isEnabled = true;
            }
        }
    }
}
