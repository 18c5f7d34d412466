/*
 * Exposes product and API versions as Version objects plus a build tag string.
 */
using System;

public interface IBuildInfo
{
    Version GetProductVersion();
    Version GetApiVersion();

    string GetBuildTag();
}
