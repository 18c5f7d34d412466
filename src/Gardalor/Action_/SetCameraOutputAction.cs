using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Sets one digital output (relay) of the channel's device to a value.
    /// </summary>
    [Serializable]
    [Guid("74720CBA-0AD2-47E8-BFC5-A9AF383CFB8E")]
    [ActionGUILocalizedName("Common.Action.SetCameraOutputAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class SetCameraOutputAction : InternalAction
    {
        private int outputId = -1;
        private int outputValue = 1;

        public int OutputId
        {
            get { return outputId; }
            set { outputId = value; }
        }

        public int OutputValue
        {
            get { return outputValue; }
            set { outputValue = value; }
        }

        public override bool IsConfigurated => outputId >= 0;
        public override bool IsChannelIndependent => false;
        public override string Description => string.Format("{0}: {1}", outputId + 1, outputValue);

        public override void Run(CoreEvent chEvent)
        {
            // The action counts outputs from 0, as its description shows them from 1; the command from 1.
            ExecuteCommand.Invoke(new SetDigitalOutputCommand(outputId + 1, outputValue));
        }
    }
}
