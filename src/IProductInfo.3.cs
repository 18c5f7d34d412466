using System;

/// <summary>
/// Reports the product name as a string and its version as a Version.
/// </summary>
public interface IProductInfo
{
    string GetProductName();

    Version GetProductVersion();
}
