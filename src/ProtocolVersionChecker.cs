/*
 * Compares a server's product type and protocol version with this client's, and returns whether
 * the types match along with at most one localized warning. Warning labels are read from
 * ProductContext, so ProductContext.Initialize must have run first.
 */
using System;
using Gardalor;

public class ProtocolVersionChecker : IService, IRequestBuilderService
{
    private const string NetworkProtocolVersion = "1.12";

    public UpdateCheckResult CreateApiRequest(
        EndpointSettings productTypeInfo,
        string serverProductTypeName,
        string serverVersion,
        string serverProtocolVersion,
        string serverName)
    {
        // A null server type name counts as empty for the comparison. The server label still
        // receives the raw value, which FormatProgramInfo renders as the bare program info.
        var serverTypeName = serverProductTypeName ?? string.Empty;
        var clientTypeName = productTypeInfo.Name;

        // A null or empty server protocol version never matches; any other value must equal "1.12"
        // ignoring case.
        var isSameProtocolVersion = !string.IsNullOrEmpty(serverProtocolVersion) &&
            string.Compare(serverProtocolVersion, NetworkProtocolVersion, StringComparison.InvariantCultureIgnoreCase) == 0;
        var isSameProductType = string.Compare(serverTypeName, clientTypeName, StringComparison.InvariantCultureIgnoreCase) == 0;

        var serverProgramInfo = ProductContext.ProductTypeInfo.FormatProgramInfo(serverProductTypeName);
        var clientProgramInfo = ProductContext.ProductTypeInfo.FormatProgramInfo();

        var warning = string.Empty;

        // Only the first applicable warning is kept, in this order: missing server version, then
        // different product type, then different protocol version. When none of these applies, the
        // warning stays empty.
        if (string.IsNullOrEmpty(serverVersion))
        {
            warning = Localization.Strings.GUI.AutoUpdate.ServerDisconnected;
        }
        else if (!isSameProductType)
        {
            warning = string.Format(Localization.Strings.GUI.AutoUpdate.DifferentTypesWarningConf, clientProgramInfo, serverProgramInfo, serverName);
        }
        else if (!isSameProtocolVersion)
        {
            warning = string.Format(Localization.Strings.GUI.AutoUpdate.ConfIncorrectProtocolVersion, clientProgramInfo, serverProgramInfo, serverName);
        }

        return new UpdateCheckResult(isSameProductType, warning);
    }
}

public class UpdateCheckResult
{
    /// <summary>
    /// Values are set only here, and an empty warning means no problem was detected.
    /// </summary>
    public UpdateCheckResult(bool isSameProductType, string warning)
    {
        IsSameProductType = isSameProductType;
        Warning = warning;
    }

    public bool IsSameProductType { get; private set; }

    public string Warning { get; private set; }
}
