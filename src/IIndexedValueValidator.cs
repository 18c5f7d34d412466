/*
 * Validates a value string and a label string, each checked against an int index.
 */
using System.ServiceModel;

public interface IIndexedValueValidator
{
	bool IsValidValue(int index, string value);
	bool IsValidLabel(int index, string label);
}
