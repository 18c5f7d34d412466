using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Base of an action that a plugin adds (PluginHost.RegisterExternalAction). The server sets
    /// GenerateEvent and ExecuteCommand and calls Initialize before each Run.
    /// </summary>
    [Serializable]
    public abstract class ExternalAction : IAction
    {
        [NonSerialized]
        protected IActionHost actionHost;

        [NonSerialized]
        public GenerateEventDelegate GenerateEvent;

        [NonSerialized]
        public Action<RawChannelCommand> ExecuteCommand;

        public virtual void Initialize(IActionHost host)
        {
            actionHost = host;
        }

        public abstract void Run(RawEvent rawEvent);
    }
}
