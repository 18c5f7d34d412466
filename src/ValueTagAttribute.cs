/*
 * Class-only attribute holding a single string that can still be changed after construction.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ValueTagAttribute : Attribute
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

	public ValueTagAttribute(string value)
	{
		Value = value;
	}
}
