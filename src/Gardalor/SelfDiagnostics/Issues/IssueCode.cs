namespace Gardalor.SelfDiagnostics.Issues
{
    /// <summary>
    /// Код самодиагностической проблемы. Undeclared - произвольный тест без каталогизированного кода.
    /// </summary>
    public enum IssueCode
    {
        Undeclared,
        ArchiveThinning,
        ArchiveHasBadStatus,
        DeviceConnectionHasBeenLost,
        DeviceHasAuthorizationError,
        TotalCpuOverload,
        ProcessCpuOverload,
        TotalMemoryOverload,
        VideoAnalyticsServerConnectionLost,
        FaceCompleteDatabaseUpdating,
        PossibleProxyModeIsNotEnabled,
        ApplicationHasCrashed,
        ServiceHasNotAnswered,
        ServiceIsNotInstalled,
        ServerDoesNotResponse,
        DecodingError,
        PluginError
    }
}
