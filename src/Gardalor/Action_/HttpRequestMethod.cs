/*
 * Serializable HTTP verbs for a request action, each with a dotted key string as its Description
 * rather than the verb itself. Members take implicit values 0 to 4 in declaration order, so
 * reordering them changes their numbers.
 */
using System.ComponentModel;

namespace Gardalor.Action_
{
    using System;

    [Serializable]
    [GardalorSerializable]
    public enum HttpRequestMethod {
        [Description("Common.Action.HttpRequestAction.Get")]
        Get, 
        [Description("Common.Action.HttpRequestAction.Post")]
        Post, 
        [Description("Common.Action.HttpRequestAction.Put")]
        Put, 
        [Description("Common.Action.HttpRequestAction.Delete")]
        Delete,
        [Description("Common.Action.HttpRequestAction.Patch")]
        Patch
    }
}
