/*
 * Service contract that formats a text string using a format string.
 */
using Gardalor;

public interface ITextService : IService
{
	string FormatText(string text, string format);
}
