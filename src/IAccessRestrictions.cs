/*
 * Service whose read-only flags each report whether one area is disabled, such as archive, live,
 * reports, settings, users, servers, devices, maps, plan and analytics access, or alarms.
 */
using Gardalor;

public interface IAccessRestrictions: IService  {
	bool IsArchiveDisabled { get; }
	bool IsLiveDisabled { get; }
	bool IsReportsDisabled { get; }
	bool IsSettingsDisabled { get; }
	bool IsUsersDisabled { get; }
	bool IsServersDisabled { get; }
	bool IsJuniorAdminDisabled { get; }
	bool IsDevicesDisabled { get; }
	bool IsMapsDisabled { get; }
	bool IsConfigurableAccessToPlansDisabled { get; }
	bool IsConfigurableAccessToAnaliticsDisabled { get; }
	bool IsAlarmsDisabled { get; }
}
