using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Sends a notice of the event, with the channel's current frame if asked, to the chosen users
    /// of the messenger bot.
    /// </summary>
    [Serializable]
    [Guid("6A6FED1D-E20F-4230-B9B1-34228E5F10B0")]
    [ActionGUILocalizedName("Common.Action.SendToMessengerAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class SendToMessengerAction : InternalAction
    {
        private string message;
        private List<Guid> botUserTokens = new List<Guid>();
        private bool attachFrame;

        [NonSerialized]
        private IMessengerBotService botService;

        [NonSerialized]
        private IBotUserService botUsersStorage;

        [NonSerialized]
        private IArchiveFrameLookup decodingFrameProvider;

        [NonSerialized]
        private ICommonConfigReader commonConfigReader;

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public List<Guid> BotUserTokens
        {
            get { return botUserTokens; }
            set { botUserTokens = value; }
        }

        public bool AttachFrame
        {
            get { return attachFrame; }
            set { attachFrame = value; }
        }

        public IMessengerBotService BotService
        {
            get { return botService; }
            set { botService = value; }
        }

        public IBotUserService BotUsersStorage
        {
            get { return botUsersStorage; }
            set { botUsersStorage = value; }
        }

        public IArchiveFrameLookup DecodingFrameProvider
        {
            get { return decodingFrameProvider; }
            set { decodingFrameProvider = value; }
        }

        public ICommonConfigReader CommonConfigReader
        {
            get { return commonConfigReader; }
            set { commonConfigReader = value; }
        }

        public override bool IsConfigurated => botUserTokens != null && botUserTokens.Count > 0;
        public override bool IsChannelIndependent => !attachFrame;
        public override string Description => message ?? string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            if (!botService.IsConnected)
            {
                LogHost.LogErrorMessage("SendToMessengerAction: the messenger bot is not connected");
                return;
            }

            string attachment = null;
            IDecodedVideoFrame frame;
            if (attachFrame && decodingFrameProvider != null && decodingFrameProvider.TryGetFrame(chEvent.ChannelId, out frame))
            {
                using (var jpeg = new MemoryStream())
                using (var bitmap = frame.ToBitmap())
                {
                    bitmap.Save(jpeg, ImageFormat.Jpeg);
                    attachment = Convert.ToBase64String(jpeg.ToArray());
                }
            }

            var config = commonConfigReader.GetCommonConfig();
            var channel = config.ChannelsConfig.GetChannel(chEvent.ChannelId);
            foreach (var token in botUserTokens)
            {
                var notification = new Notification
                {
                    Attachment = attachment,
                    Message = message,
                    ChannelName = channel == null ? string.Empty : channel.Name,
                    BotUserToken = token,
                    SystemToken = config.BotServiceSettings.SystemToken,
                    ChannelId = chEvent.ChannelId
                };
                botService.SendNotificationAsync(notification).Wait();
            }
        }
    }
}
