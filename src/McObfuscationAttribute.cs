/*
 * Attribute whose constructor takes one string and discards it.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
	public McObfuscationAttribute(string _)
	{
	}
}
