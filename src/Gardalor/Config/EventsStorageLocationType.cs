/*
 * Where events are stored relative to the archive; TogetherWithArchive is 0 and the default.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum EventsStorageLocationType
    {
        TogetherWithArchive = 0,
        NotWithArchive      = 1
    }
}
