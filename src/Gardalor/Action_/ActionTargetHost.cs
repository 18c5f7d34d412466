using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// Где выполняется действие; действия клиента регистрируются как клиентские.
    /// </summary>
    public class ActionTargetHost : Attribute
    {
        private readonly ActionTarget _target;

        public ActionTargetHost(ActionTarget target)
        {
            _target = target;
        }

        public ActionTarget Target
        {
            get { return _target; }
        }
    }
}
