using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Validates request parameters given either as a NameValueCollection or as a dictionary.
/// </summary>
public interface IRequestParameterValidator : IService
{
    bool Validate(System.Collections.Specialized.NameValueCollection parameters);
    bool Validate(Dictionary<string, string> parameters);
}
