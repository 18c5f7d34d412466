/*
 * Single-method source returning a sequence of profile names.
 */
namespace Gardalor
{
    using System.Collections.Generic;

    public interface IProfileNameSource
    {
        IEnumerable<string> GetProfileNames();
    }
}
