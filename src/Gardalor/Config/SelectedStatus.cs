/*
 * Serializable selection status with Default at 0, then Always and ByDetection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public enum SelectedStatus
    {
        Default     = 0,
        Always      = 1,
        ByDetection = 2,
    }
}
