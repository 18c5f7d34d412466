using System;

public interface IBuildVersionInfo
{
    Version GetMinVersion();

    Version GetMaxVersion();

    string GetProductName();
}
