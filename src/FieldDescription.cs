/*
 * Plain value type that describes one field by its value type, label, and required and read-only
 * flags.
 */
using System;

public struct FieldDescription {
	public Type ValueType;
	public string Label;
	public bool IsRequired;
	public bool IsReadOnly;
}
