/*
 * Notification payload with a message, an attachment, a channel name and bot-user, system and
 * channel ids, stored as public fields.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class Notification
    {
        public string Attachment;
        public string Message;
        public string ChannelName;
        public Guid BotUserToken;
        public Guid SystemToken;
        public Guid ChannelId;
    }
}
