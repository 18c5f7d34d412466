/*
 * Whether the sound output button works while held or toggles on and off.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum OutputSoundButtonMode
    {
        Holding,
        Toggling
    }
}
