/*
 * Reports a name and a Version through two getter methods.
 */
using System;

public interface IVersionInfo2
{
    string GetName();
    Version GetVersion();
}
