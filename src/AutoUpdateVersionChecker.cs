/*
 * Builds a WarningState from a server's product name, address and protocol version, checking them
 * against the client source's name and a fixed protocol string. The checks run in order, and only
 * the first that fails sets the message: an empty address gives the disconnected text, then a
 * product-type mismatch, then a protocol mismatch. If every check passes, the text stays empty.
 */
using System;

public class AutoUpdateVersionChecker : Gardalor.IService, IRequestFactory {
    public WarningState CreateRequest(
        ArchiveRequestSource source,
        string serverProductName,
        string serverAddress,
        string protocolVersion,
        string serverVersion
    ) {
        var sAppVersion = protocolVersion;
        const string RequiredProtocolVersion = "1.12";

        var serverName = serverProductName;
        // A null product name is compared as an empty string, so it matches only an empty source
        // name.
        if (serverProductName == null) serverName = string.Empty;

        var sourceName = source.Name;

        // This is a case-insensitive string equality check, not a numeric version check: "1.12"
        // matches, while "1.12.0" or "1.120" does not, and a null or empty version never matches.
        var isProtocolVersionMatch =
            !string.IsNullOrEmpty(sAppVersion) &&
                string.Compare(sAppVersion,
                RequiredProtocolVersion, StringComparison.InvariantCultureIgnoreCase) ==
                0;

        var isSameType = string.Compare(serverName, sourceName,
            StringComparison.InvariantCultureIgnoreCase) ==
            0;

        var serverProductInfo = ProductInfoExtensions.GetProductInfo(
            ProductTypeAccessor.ProductType,
            serverProductName);

        var clientProductInfo = ProductInfoExtensions.GetProductInfo(
            ProductTypeAccessor.ProductType);

        string s = string.Empty;
        if (string.IsNullOrEmpty(serverAddress))
            s = Localization.Strings.GUI.AutoUpdate.ServerDisconnected;
        else if (!isSameType)
            s = string.Format(Localization.Strings.GUI.AutoUpdate.DifferentTypesWarningConf,
                clientProductInfo,
                serverProductInfo,
                serverVersion);
        else if (!isProtocolVersionMatch)
            s = string.Format(Localization.Strings.GUI.AutoUpdate.ConfIncorrectProtocolVersion,
                clientProductInfo,
                serverProductInfo,
                serverVersion);

        // The flag is the type match alone, so it is true even when a protocol warning text is
        // returned.
        return new WarningState(isSameType, s);
    }
}
