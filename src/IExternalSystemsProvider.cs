/*
 * Service that lists external systems by named identifier and returns face-provider and
 * settings-control factories for each system type id.
 */
using System;
using System.Collections.Generic;

public interface IExternalSystemsProvider : Gardalor.IService
{
	IEnumerable<NamedIdentifier> GetExternalSystems();
	Gardalor.ExternalSystemSync.IExternalFaceProviderFactory GetFaceProviderFactory(Guid systemTypeId);
	Gardalor.ExternalSystemSync.IExternalSystemSettingsControlFactory GetSettingsControlFactory(Guid systemTypeId);
}
