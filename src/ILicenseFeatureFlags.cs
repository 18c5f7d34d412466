/*
 * Service exposing read-only flags, each reporting whether one licensed feature is disabled. The
 * flags cover administrator roles, supervisor, reports, audit, videowall, maps, user blocking,
 * plan and analytics access, plan editing and export. Each property only has a getter.
 */
using Gardalor;

public interface ILicenseFeatureFlags : IService
{
	bool IsSeniorAdminDisabled
	{
		get;
	}

	bool IsMasterAdminDisabled
	{
		get;
	}

	bool IsReportsDisabled
	{
		get;
	}

	bool IsAuditDisabled
	{
		get;
	}

	bool IsVideowallDisabled
	{
		get;
	}

	bool IsMapsDisabled
	{
		get;
	}

	bool IsJuniorAdminDisabled
	{
		get;
	}

	bool IsSupervisorDisabled
	{
		get;
	}

	bool IsUserBlockingDisabled
	{
		get;
	}

	bool IsConfigurableAccessToPlansDisabled
	{
		get;
	}

	bool IsConfigurableAccessToAnaliticsDisabled
	{
		get;
	}

	bool IsPlanEditingDisabled
	{
		get;
	}

	bool IsExportDisabled
	{
		get;
	}
}
