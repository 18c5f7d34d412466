/*
 * Contract reporting runtime and product versions as Version objects, plus the product name.
 */
using System;

public interface ISystemVersionInfo
{
    Version GetRuntimeVersion();

    Version GetProductVersion();

    string GetProductName();
}
