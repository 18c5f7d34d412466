/*
 * Channel action that executes a command switching archive recording to the main stream. It passes
 * an interval that the user sets through IActionWithInterval, with IntervalText as its label.
 */
using Gardalor.RealTimeFrameProviding;
using System;
using System.Runtime.InteropServices;
using Localization;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    [ActionTargetHost(ActionTarget.Channel)]
    [ActionGUILocalizedName("Common.Action.ChangeArchiveStreamAction")]
    [Guid("8A9AB5B2-1350-440E-89ED-7986F3045AF4")]
    public class ChangeArchiveStreamToMainAction : InternalAction, IAction, IActionWithInterval
    {
        /// <summary>
        /// Defaults to 30 seconds. Run converts it to milliseconds, so 30 becomes 30000 in the
        /// command.
        /// </summary>
        private int _timeIntervalSec = 30;

        public int TimeIntervalSec
        {
            get => _timeIntervalSec;
            set => _timeIntervalSec = value;
        }

        public string IntervalText => Strings.Common.Action.ChangeStreamBackIntervalText;

        public override bool IsConfigurated => true;

        public override bool IsChannelIndependent => false;

        public override string Description => Strings.Common.Action.ChangeArchiveStreamAction;

        public override void Run(CoreEvent chEvent)
        {
            var timeIntervalMs = _timeIntervalSec*1000;
            var command = new ChangeArchiveStreamToMainCommand(chEvent.ChannelId, timeIntervalMs);
            ExecuteCommand(command);
        }
    }
}
