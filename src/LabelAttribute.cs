using System;

/// <summary>
/// AllowMultiple lets one class carry several labels.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class LabelAttribute : Attribute
{
    private string _label;

    public LabelAttribute(string label)
    {
        Label = label;
    }

    public string Label
    {
        get { return _label; }
        set { _label = value; }
    }
}

