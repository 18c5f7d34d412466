/*
 * Gives the product name and the assembly version.
 */
using System;

public interface IVersionInfo
{
    string GetProductName();
    Version GetAssemblyVersion();
}
