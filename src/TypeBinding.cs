/*
 * Mutable struct pairing a Type with a label string and a required flag.
 */
using System;

public struct TypeBinding
{
	public Type ValueType;
	public string Label;
	public bool IsRequired;
}
