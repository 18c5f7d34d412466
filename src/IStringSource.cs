/*
 * Supplies a sequence of names as strings through a single method.
 */
using System.Collections.Generic;

public interface IStringSource
{
    IEnumerable<string> GetNames();
}
