/*
 * Serializable system edition codes 1 through 7, with Undefined at 0, so a value never set reads
 * as Undefined.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public enum SystemEditions
    {
        Undefined    = 0,
        ML           = 1,
        LS           = 2,
        ST           = 3,
        NVR          = 4,
        Total        = 5,
        VSAASSTD     = 6,
        VSAASINTEL   = 7
    }
}
