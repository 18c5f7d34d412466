/*
 * Part of a partial interface that gives a component's name and Version.
 */
using System;

public partial interface IVersionedComponent
{
    string GetName();
    Version GetVersion();
}
