/*
 * Marker attribute allowed once per class and not inherited by subclasses.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class UniqueClassAttribute : Attribute
{
}
