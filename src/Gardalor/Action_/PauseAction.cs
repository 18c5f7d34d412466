/*
 * Action that pauses whatever thread runs it: Run blocks for the configured number of
 * milliseconds, one second by default, and ignores the event it receives.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    [Serializable]
    [Guid("524717DE-C9F8-4013-8982-CCF30245906C")]
    [ActionGUILocalizedName("Common.Action.PauseAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class PauseAction : InternalAction
    {
        public int TimeIntervalMs
        {
            get => timeIntervalMs;
            set => timeIntervalMs = value;
        }
        public override bool IsConfigurated => true;
        public override bool IsChannelIndependent => true;
        public override string Description => string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            // Sleep takes milliseconds, so -1 waits forever, 0 only yields the time slice, and any
            // other negative value throws ArgumentOutOfRangeException.
            Thread.Sleep(timeIntervalMs);
        }

        private int timeIntervalMs = 1000;
    }
}
