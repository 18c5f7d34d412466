// Stand-in for Intel.Utilities, the helper part of the Intel UPnP stack, which no registry serves:
// WeakEvent, an event whose subscribers are held weakly, so a handler whose owner has been
// collected is dropped without unsubscribing. Written from its callers,
// Gardalor/Upnp/MacroscopServerDiscovery.cs and CpMacroscopServer.cs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Intel.Utilities
{
    public sealed class WeakEvent
    {
        private readonly List<Subscriber> _subscribers = new List<Subscriber>();

        public void Register(Delegate handler)
        {
            if (handler == null)
                return;

            lock (_subscribers)
            {
                foreach (var single in handler.GetInvocationList())
                    _subscribers.Add(new Subscriber(single));
            }
        }

        public void UnRegister(Delegate handler)
        {
            if (handler == null)
                return;

            lock (_subscribers)
            {
                foreach (var single in handler.GetInvocationList())
                {
                    int index = _subscribers.FindIndex(s => s.Is(single));
                    if (index >= 0)
                        _subscribers.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Calls every live subscriber with the arguments given, in the order they registered.
        /// </summary>
        public void Fire(params object[] arguments)
        {
            List<Subscriber> subscribers;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => !s.IsAlive);
                subscribers = new List<Subscriber>(_subscribers);
            }

            foreach (var subscriber in subscribers)
                subscriber.Invoke(arguments);
        }

        private sealed class Subscriber
        {
            private readonly MethodInfo _method;
            // Null for a static method, which has no owner to outlive.
            private readonly WeakReference _target;

            public Subscriber(Delegate handler)
            {
                _method = handler.Method;
                _target = handler.Target == null ? null : new WeakReference(handler.Target);
            }

            public bool IsAlive => _target == null || _target.IsAlive;

            public bool Is(Delegate handler)
            {
                return _method.Equals(handler.Method)
                       && (_target == null ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target));
            }

            public void Invoke(object[] arguments)
            {
                object target = _target?.Target;
                if (_target != null && target == null)
                    return;

                try
                {
                    _method.Invoke(target, arguments);
                }
                catch (TargetInvocationException error)
                {
                    throw error.InnerException ?? error;
                }
            }
        }
    }
}
