/*
 * Gives the installed and latest versions, along with the product name.
 */
using System;

public interface IVersionStatus
{
    Version GetInstalledVersion();
    Version GetLatestVersion();
    string GetProductName();
}
