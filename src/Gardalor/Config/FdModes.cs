/*
 * Three modes: Basic at 0, then two optimized quality levels at 1 and 2.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.Config
{
    public enum FdModes
    {
        Basic                    = 0,
        OptimizedQuality         = 1,
        OptimizedSuperQuality    = 2
    }
}
