/*
 * Application states numbered 0 to 3: Wait, Register, Build, Run.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Core
{
    enum AppState
    {
        Wait = 0,
        Register = 1,
        Build = 2,
        Run = 3
    }
}
