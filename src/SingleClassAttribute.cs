/*
 * Marker attribute with no members, allowed once per class and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class SingleClassAttribute : Attribute
{
}
