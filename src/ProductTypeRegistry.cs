/*
 * Static registry for the running product's descriptor, token provider, named service and license
 * flags. Init stores all four and logs the descriptor's description, version and name. Each getter
 * throws GardalorException while its field is still null, so Init must run first. A later Init
 * call replaces all four values.
 */
using System;
using Gardalor;

public static class ProductTypeRegistry
{
    internal static bool IsInitialized;
    private static IPluginDescriptor mProductTypeProvider;
    private static IAuthTokenProvider mProductTypeComparer;
    private static INamedService mProtocolVersion;
    private static ILicenseFeatureFlags mAppId;


    public static IPluginDescriptor ProductTypeProvider
    {
        get
        {
            if (mProductTypeProvider == null)
                throw new GardalorException(@"ProductTypeProvider не проинициализирован.");
            return mProductTypeProvider;
        }
    }

    public static IAuthTokenProvider Comparer
    {
        get
        {
            if (mProductTypeComparer == null)
                throw new GardalorException(@"ProductTypeComparer не проинициализирован.");
            return mProductTypeComparer;
        }
    }

    public static INamedService Provider
    {
        get
        {
            if (mProtocolVersion == null)
                throw new GardalorException(@"ProductTypeProvider не проинициализирован.");
            return mProtocolVersion;
        }
    }

    public static ILicenseFeatureFlags AppId
    {
        get
        {
            if (mAppId == null)
                throw new GardalorException(@"ProductTypeProvider не проинициализирован.");
            return mAppId;
        }
    }

    public static void Init(IMcLogger aLogger, IPluginDescriptor productTypeProvider,
        INamedService protocolVersion, ILicenseFeatureFlags appId, IAuthTokenProvider productTypeComparer)
    {
        // Fields are assigned before logging, so a null productTypeProvider still stores the other
        // arguments, then fails with NullReferenceException when its properties are read.
        mProductTypeProvider = productTypeProvider;
        mProductTypeComparer = productTypeComparer;
        mAppId = appId;
        mProtocolVersion = protocolVersion;

        var str = $"NetworkProtocolVersion: {productTypeProvider.Description} \n" +
                  $"ProductType_Version: {productTypeProvider.Version} \nProductType_Name: {productTypeProvider.Name}";
        aLogger.LogInfo(str);
    }
}
