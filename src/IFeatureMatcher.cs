/*
 * Matches one feature descriptor against a list of candidates, optionally in strict mode, and
 * returns a score through the out parameter.
 */
using System.Collections.Generic;

public interface IFeatureMatcher
{
    bool Match(FeatureDescriptor descriptor, List<FeatureDescriptor> candidates, bool strict, out double score);
}
