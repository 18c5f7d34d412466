/*
 * Immutable description of an action: its type, its display name, and two flags that say whether
 * it needs the triggering event as an argument and whether scenarios use it, all fixed in the
 * constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.Action_
{
    public class ActionDescription
    {
        [SuppressMessage("ReSharper", "ParameterHidesMember")]
        public ActionDescription(Type actionType, string name, bool needsEventArgument, bool isUsedInScenarios)
        {
            ActionType = actionType;
            Name = name;
            NeedsEventArgument = needsEventArgument;
            IsUsedInScenarios = isUsedInScenarios;
        }

        public Type ActionType { get; }
        public string Name { get; }
        public bool IsUsedInScenarios { get; }
        public bool NeedsEventArgument { get; }
    }
}
