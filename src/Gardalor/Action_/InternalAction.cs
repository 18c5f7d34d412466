/*
 * Abstract base for actions that Run against a CoreEvent. The host and both delegates are not
 * serialized, so a deserialized action has them null until Initialize runs and the delegates are
 * assigned again.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    public abstract class InternalAction : IAction
    {
        [NonSerialized]
        protected IActionHost actionHost;

        [NonSerialized]
        public ExecuteActionCommandDelegate ExecuteCommand;

        [NonSerialized]
        public GenerateEventDelegate GenerateEvent;

        public abstract bool IsConfigurated { get; }

        public abstract bool IsChannelIndependent { get; }

        public void RaiseGenerateEvent(RawEvent externalEvent, bool generateAlarm)
        {
            // With no GenerateEvent handler attached, the call does nothing.
            GenerateEvent?.Invoke(externalEvent, generateAlarm);
        }

        public abstract string Description { get; }

        /// <summary>
        /// An override that skips the base call leaves actionHost unset.
        /// </summary>
        public virtual void Initialize(IActionHost host)
        {
            actionHost = host;
        }

        public abstract void Run(CoreEvent chEvent);
    }
}
