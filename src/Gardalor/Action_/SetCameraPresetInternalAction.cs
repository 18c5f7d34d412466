using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Turns the channel's PTZ camera to one of its presets.
    /// </summary>
    [Serializable]
    [Guid("CDF58E31-7817-4BF6-8A90-F72E8AE984BA")]
    [ActionGUILocalizedName("Common.Action.SetCameraPresetInternalAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class SetCameraPresetInternalAction : InternalAction
    {
        private int presetIndex = -1;

        public int PresetIndex
        {
            get { return presetIndex; }
            set { presetIndex = value; }
        }

        public override bool IsConfigurated => presetIndex >= 0;
        public override bool IsChannelIndependent => false;
        public override string Description => (presetIndex + 1).ToString();

        public override void Run(CoreEvent chEvent)
        {
            // The action counts presets from 0, as its description shows them from 1; the command from 1.
            ExecuteCommand.Invoke(new GoToPresetPtzCommand(presetIndex + 1));
        }
    }
}
