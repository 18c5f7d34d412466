/*
 * Reports a product name string and a build Version.
 */
using System;

public interface IVersionInfo
{
    string GetProductName();
    Version GetBuildVersion();
}
