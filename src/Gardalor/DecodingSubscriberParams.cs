using System;
using Gardalor.DecodingProviding;

using Gardalor.DecodingSystem;

namespace Gardalor
{
    /// <summary>
    /// Параметры декодирования
    /// </summary>
    [Serializable, GardalorSerializable]
    public class DecodingSubscriberParams : ICloneable
    {
        #region Public Properties
        /// <summary>
        /// Число декодированных кадров, которое может задерживать канал
        /// </summary>
        public int MaxConcurrentUsedDecodedFrame = 0;
        /// <summary>
        /// Отсутствие, регулярные или пассивные пропуски кадров
        /// </summary>
        public VideoRequiredFramesSkippingModes VideoRequiredFramesSkippingMode = VideoRequiredFramesSkippingModes.Standart;
        /// <summary>
        /// FPS для декодирования
        /// </summary>
        public double DecodingFps = 33;
        /// <summary>
        /// Ограничивать FPS декодирования, если канал MJPEG
        /// </summary>
        public bool DecodingFpsLimitOnlyForMjpeg = false;

        /// <summary>
        /// Copied by Clone and FillValuesFrom like the other fields.
        /// </summary>
        public bool DisablePartlyDecodeForH264AndMpeg4 = false;

        /// <summary>
        /// Нужно декодировать только те кадры, которые необходимы, чтобы задекодировать запрашиваемый
        /// </summary>
        public AdditionalDecodingInfo AdditionalDecodingInfo = AdditionalDecodingInfo.Empty;
        /// <summary>
        /// Декодировать с ускорением с помощью видеокарты для Nvidia
        /// </summary>
        public bool IsUseVideoCardDecoding = false;
        /// <summary>
        /// Использовать двойное декодирование, для случаев когда из стандартного декодера потоки отваливаются по ошибке
        /// </summary>
        [Obsolete("Данный костыль больше не нужен")]
        public bool IsUseFFmpegAlternativeDecoding = false;
        /// <summary>
        /// Тип запрашиваемого видео
        /// </summary>
        public VideoRequiredTypes VideoRequiredType = VideoRequiredTypes.None;

        /// <summary>
        /// Принудительно использовать FFmpeg вместо RV 
        /// </summary>
        public bool ForceUseAltVideoDecoder = false;

        /// <summary>
        /// Copied by Clone and FillValuesFrom like the other fields.
        /// </summary>
        public bool UseAccurateDecodingFps = false;

        /// <summary>
        /// Установить истину, если известно что происходит расхождение ширины/высоты кадра для кодека с существенно дифференциальными кадрами для которого делается полное декодирование;
        /// Возможно костыль работает в случаях, когда пришел кадр, на который происходит полное декодирование и в этот момент обновилось разрешение.
        /// По всей видимости решение носит частный случай.
        /// </summary>
        public bool DisableReinitializeDecoder = false;
        /// <summary>
        /// В PostDecodeConvertors находится контрол с интерполятором и кропом.
        /// Вообщем, сделано для того, чтобы можно было и кадры останавливать, обычными командами VSP и кадры ресайзить до необходимого размера, прямо в пайпе декодера.
        /// </summary>
        public VideoConvertorParameters PostDecodingParameters = null;
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Не перезаписывать в этом классе объекты! Если появятся новые - надо создавать нормальный механизм Clone!
        /// </summary>
        public object Clone()
        {
            // IsUseFFmpegAlternativeDecoding is not copied, so a clone gets the default false.
            // PostDecodingParameters is shared by reference, not copied.
            return new DecodingSubscriberParams
            {
                MaxConcurrentUsedDecodedFrame = MaxConcurrentUsedDecodedFrame,
                VideoRequiredFramesSkippingMode = VideoRequiredFramesSkippingMode,
                DecodingFps = DecodingFps,
                DecodingFpsLimitOnlyForMjpeg = DecodingFpsLimitOnlyForMjpeg,
                DisablePartlyDecodeForH264AndMpeg4 = DisablePartlyDecodeForH264AndMpeg4,
                AdditionalDecodingInfo = AdditionalDecodingInfo,
                IsUseVideoCardDecoding = IsUseVideoCardDecoding,
                VideoRequiredType = VideoRequiredType,
                ForceUseAltVideoDecoder = ForceUseAltVideoDecoder,
                UseAccurateDecodingFps = UseAccurateDecodingFps,
                DisableReinitializeDecoder = DisableReinitializeDecoder,
                PostDecodingParameters = PostDecodingParameters
            };
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// newDecParams must not be null. Fields are overwritten in place so existing holders of
        /// this instance see the new values, and PostDecodingParameters becomes shared with the
        /// source.
        /// </summary>
        public void FillValuesFrom(DecodingSubscriberParams newDecParams)
        {
            MaxConcurrentUsedDecodedFrame = newDecParams.MaxConcurrentUsedDecodedFrame;
            VideoRequiredFramesSkippingMode = newDecParams.VideoRequiredFramesSkippingMode;
            DecodingFps = newDecParams.DecodingFps;
            DecodingFpsLimitOnlyForMjpeg = newDecParams.DecodingFpsLimitOnlyForMjpeg;
            DisablePartlyDecodeForH264AndMpeg4 = newDecParams.DisablePartlyDecodeForH264AndMpeg4;
            AdditionalDecodingInfo = newDecParams.AdditionalDecodingInfo;
            IsUseVideoCardDecoding = newDecParams.IsUseVideoCardDecoding;
            VideoRequiredType = newDecParams.VideoRequiredType;
            ForceUseAltVideoDecoder = newDecParams.ForceUseAltVideoDecoder;
            UseAccurateDecodingFps = newDecParams.UseAccurateDecodingFps;
            DisableReinitializeDecoder = newDecParams.DisableReinitializeDecoder;
            PostDecodingParameters = newDecParams.PostDecodingParameters;
        }
        #endregion
    }
}
