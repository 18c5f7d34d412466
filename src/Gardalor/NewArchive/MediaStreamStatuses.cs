/*
 * Outcome reported by a media stream read: Success 0 or ReachEndOfArchive 1.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.NewArchive
{
    public enum MediaStreamStatuses
    {
        Success           = 0,
        ReachEndOfArchive = 1
    }
}
