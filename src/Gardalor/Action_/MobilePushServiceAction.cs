using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor.Config;
using Gardalor.MobilePush;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Sends a push message about the event to the mobile devices of the selected users.
    /// </summary>
    [Serializable]
    [Guid("A56DD159-A21A-409E-A561-01F8CF49C347")]
    [ActionGUILocalizedName("Common.Action.MobilePushServiceAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class MobilePushServiceAction : InternalAction
    {
        private string message;
        private List<SelectorUser> users = new List<SelectorUser>();
        private MobilePushSendType sendType;

        [NonSerialized]
        private IMobilePushService mobilePush;

        [NonSerialized]
        private ICommonConfigReader commonConfigReader;

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public List<SelectorUser> Users
        {
            get { return users; }
            set { users = value; }
        }

        public MobilePushSendType SendType
        {
            get { return sendType; }
            set { sendType = value; }
        }

        public IMobilePushService MobilePush
        {
            get { return mobilePush; }
            set { mobilePush = value; }
        }

        public ICommonConfigReader CommonConfigReader
        {
            get { return commonConfigReader; }
            set { commonConfigReader = value; }
        }

        public override bool IsConfigurated => users != null && users.Any(x => x.IsSelected);
        public override bool IsChannelIndependent => true;
        public override string Description => message ?? string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            var pushMessage = new MobilePushRunnableMessage
            {
                ChannelId = chEvent.ChannelId.ToString(),
                DateTime = DateTime.UtcNow,
                EventType = chEvent.RawEvent == null ? string.Empty : chEvent.RawEvent.GetType().GUID.ToString(),
                MessageToSend = message,
                UsersToSend = users.Where(x => x.IsSelected).Select(x => x.UserForPush).ToList(),
                SendType = sendType
            };
            mobilePush.SendMessage(pushMessage);
        }
    }
}
