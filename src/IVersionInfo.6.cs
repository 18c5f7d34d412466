/*
 * Reports a product name and its version.
 */
using System;
using System.Collections.Generic;

public interface IVersionInfo
{
    string GetProductName();
    Version GetVersion();
}

