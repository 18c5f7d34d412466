/// <summary>
/// Возможности продукта, отключенные лицензией. Новый набор ничего не отключает: каждый признак
/// равен false, пока его не установят.
/// </summary>
public class DisabledFeatures2
{
    public bool IsAdvancedReportingDisabled { get; set; }

    public bool IsExportDisabled { get; set; }

    public bool IsArchiveAccessDisabled { get; set; }

    public bool IsUserManagementDisabled { get; set; }

    public bool IsVideoDisabled { get; set; }

    /// <summary>
    /// Отключены планы (ГИС).
    /// </summary>
    public bool IsMapDisabled { get; set; }

    public bool IsJuniorAdminDisabled { get; set; }

    public bool IsSchedulingDisabled { get; set; }

    public bool IsReportDesignerDisabled { get; set; }

    public bool IsConfigurableAccessToPlansDisabled { get; set; }

    public bool IsConfigurableAccessToAnaliticsDisabled { get; set; }

    public bool IsLicenseCheckDisabled { get; set; }

    public bool IsRemoteAccessDisabled { get; set; }

    public bool IsExtendedLogDisabled { get; set; }
}
