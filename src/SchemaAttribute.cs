using System;

/// <summary>
/// версия схемы
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
class SchemaAttribute : Attribute
{
	int _version;
	/// <summary>
	/// The setter is private, so the version is fixed once the attribute is constructed.
	/// </summary>
	public int Version
	{
		get { return _version;}
		private set { _version = value; }
	}

    public SchemaAttribute(int version)
	{
        Version = version;
	}
}
