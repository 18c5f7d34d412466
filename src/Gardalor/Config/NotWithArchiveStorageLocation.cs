/*
 * Local or remote computer as storage location; LocalComputer is 0 and the default.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum NotWithArchiveStorageLocation
    {
        LocalComputer  = 0,
        RemoteComputer = 1
    }
}
