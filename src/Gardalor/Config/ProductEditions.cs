/*
 * Serializable product editions whose Description strings hold short names, not dotted keys.
 * Ultra2019 and Ultra share the Description "Ultra", so that text alone cannot tell them apart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public enum ProductEditions
    {
        [Description("")]
        Lite        = 0,
        [Description("Ultra")]
        Ultra2019   = 1,
        [Description("Develop")]
        Develop     = 2,
        [Description("Cloud")]
        Cloud       = 3,
        [Description("Enterprise")]
        Enterprise  = 4,
        [Description("Ultra")]
        Ultra       = 5
    }
}
