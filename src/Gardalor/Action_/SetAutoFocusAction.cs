using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Has the channel's camera focus itself.
    /// </summary>
    [Serializable]
    [Guid("7615CCBA-A906-4BF2-BAF6-EB4840D44366")]
    [ActionGUILocalizedName("Common.Action.SetAutoFocusAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class SetAutoFocusAction : InternalAction
    {
        public override bool IsConfigurated => true;
        public override bool IsChannelIndependent => false;
        public override string Description => string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            ExecuteCommand.Invoke(new SetAutoFoucsPtzCommand());
        }
    }
}
