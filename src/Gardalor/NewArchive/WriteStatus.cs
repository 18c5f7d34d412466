/*
 * Archive write result: Success at 0 or one of three error kinds.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.NewArchive
{
    public enum WriteStatus
    {
        Success           = 0,
        DependencesError  = 1,
        DiskError         = 2,
        UndefinedError    = 3
    }
}
