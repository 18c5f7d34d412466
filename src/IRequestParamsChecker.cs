/*
 * Service that validates request parameters given either as a NameValueCollection or as a string
 * dictionary.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Gardalor;

public interface IRequestParamsChecker : IService
{
    bool IsValid(NameValueCollection parameters);
    bool IsValid(Dictionary<string, string> parameters);
}
