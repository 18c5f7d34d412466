/// <summary>
/// Возможности продукта, отключенные лицензией. Новый набор ничего не отключает: каждый признак
/// равен false, пока его не установят; наборы с постоянными признаками переопределяют их.
/// </summary>
public class DisabledFeatures2
{
    public virtual bool IsAdvancedReportingDisabled { get; set; }

    public virtual bool IsExportDisabled { get; set; }

    public virtual bool IsArchiveAccessDisabled { get; set; }

    public virtual bool IsUserManagementDisabled { get; set; }

    public virtual bool IsVideoDisabled { get; set; }

    /// <summary>
    /// Отключены планы (ГИС).
    /// </summary>
    public virtual bool IsMapDisabled { get; set; }

    public virtual bool IsJuniorAdminDisabled { get; set; }

    public virtual bool IsSchedulingDisabled { get; set; }

    public virtual bool IsReportDesignerDisabled { get; set; }

    public virtual bool IsConfigurableAccessToPlansDisabled { get; set; }

    public virtual bool IsConfigurableAccessToAnaliticsDisabled { get; set; }

    public virtual bool IsLicenseCheckDisabled { get; set; }

    public virtual bool IsRemoteAccessDisabled { get; set; }

    public virtual bool IsExtendedLogDisabled { get; set; }

    /// <summary>
    /// Отключен вход пользователей Active Directory.
    /// </summary>
    public virtual bool ActiveDirectoryAuthentication { get; set; }
}
