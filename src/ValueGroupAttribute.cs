/*
 * Class-only attribute carrying one string value, which stays settable after construction.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ValueGroupAttribute : Attribute
{
	private string _value;

	public string Value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
		}
	}

	public ValueGroupAttribute(string value)
	{
		Value = value;
	}
}
