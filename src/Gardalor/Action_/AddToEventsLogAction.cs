/*
 * Channel action that copies the incoming core event, including its comment, into a doorphone
 * add-to-log event and raises that event. It has no settings to configure.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;
using Localization;

namespace Gardalor.Action_
{
    /// <inheritdoc />
    /// <summary>
    /// Действие добавления в журнал событий
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [ActionTargetHost(ActionTarget.Channel)]
    [Obsolete("Используйте только для журнала домофона")]
    [ActionGUILocalizedName("Common.Action.AddToDoorphoneEventsLogAction")]
    [Guid("2B2B31E3-EB87-4AE4-9CE7-3085C0C7A5B4")]
    public class AddToEventsLogAction : InternalAction
    {
        /// <summary>
        /// Always reports configured, because the action has no parameters to fill in.
        /// </summary>
        public override bool IsConfigurated => true;

        public override string Description => String.Empty;

        public override void Run(CoreEvent chEvent)
        {
            var genEvent = new DoorphoneAddToLogEvent(chEvent.RawEvent)
            {
                Comment = chEvent.RawEvent.Comment
            };
            RaiseGenerateEvent(genEvent, false);
        }

        public override bool IsChannelIndependent => false;
    }
}
