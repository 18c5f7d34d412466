namespace Gardalor.MobilePush
{
    /// <summary>
    /// Сообщения бегущей строки
    /// </summary>

    [System.GardalorSerializable, System.Serializable]
    public class MobilePushRunnableMessage : MobilePushMessage
    {
        private MobilePushSendType _sendType;
        /// <summary>
        /// Тип отправки сообщения
        /// </summary>
        public MobilePushSendType SendType
        {
            get { return _sendType; }
            set { _sendType = value; }
        }
    }
}
