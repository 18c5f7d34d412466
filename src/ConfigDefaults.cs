using System;

public static class ConfigDefaults
{
    /// <summary>
    /// Default number of retries when configuration gives no value.
    /// </summary>
    public const Int32 DefaultRetryCount = 12;
}
