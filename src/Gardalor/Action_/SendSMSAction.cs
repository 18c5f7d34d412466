using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// An SMS about the event to a phone number. The SMS sending itself (a GSM modem or gateway)
    /// is no part of this code: the action logs that the message was not sent.
    /// </summary>
    [Serializable]
    [Guid("6E500DD0-37D8-46DD-9302-6B37845F0671")]
    [ActionGUILocalizedName("Common.Action.SendSMSAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class SendSMSAction : InternalAction
    {
        private string phoneNumber;
        private string message;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public override bool IsConfigurated => !string.IsNullOrEmpty(phoneNumber);
        public override bool IsChannelIndependent => true;
        public override string Description => phoneNumber ?? string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            LogHost.LogErrorMessage("SendSMSAction: no SMS gateway in this build, the message to " + phoneNumber + " was not sent");
        }
    }
}
