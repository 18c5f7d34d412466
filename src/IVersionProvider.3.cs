/*
 * Reports a product name and a Version object.
 */
using System;

public interface IVersionProvider
{
    string GetProductName();

    Version GetVersion();
}
