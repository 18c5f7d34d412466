/*
 * Reports the file version, the protocol version and the product name.
 */
using System;

public interface IVersionInfo
{
    Version GetFileVersion();
    Version GetProtocolVersion();

    string GetProductName();
}
