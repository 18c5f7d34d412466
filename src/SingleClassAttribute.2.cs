/*
 * A marker attribute with no data, allowed once per class and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class SingleClassAttribute : Attribute
{
    public SingleClassAttribute() { }
}
