using Gardalor;
using System;

/// <summary>
/// Builds a signature string from a key, a method, a time and content.
/// </summary>
public interface ISignatureService : IService
{
    string BuildSignature(string key, string method, DateTime time, string content);
}
