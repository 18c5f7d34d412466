/*
 * Unicast and multicast choice for connections; MulticastPreffered is 0 and so the default.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum ConnectionPolicy
    {
        MulticastPreffered = 0,
        UnicastOnly = 1,
        MulticastOnly = 2
    }
}
