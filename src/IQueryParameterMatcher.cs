/*
 * Checks query parameters given as a NameValueCollection or as a string dictionary, and reports
 * the outcome as a bool.
 */
using Gardalor;
using System.Collections.Generic;
using System.Collections.Specialized;

public interface IQueryParameterMatcher : IService
{
    bool ValidateParameters(NameValueCollection parameters);
    bool ValidateParameters(Dictionary<string, string> parameters);
}
