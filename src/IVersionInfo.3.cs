/*
 * Reports a minimum and a maximum Version and a version name.
 */
using System;
using Gardalor;

public interface IVersionInfo
{
    Version GetMinVersion();
    Version GetMaxVersion();
    string GetVersionName();
}
