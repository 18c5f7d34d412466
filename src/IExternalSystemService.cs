/*
 * Service that sets external system names by type Guid, and registers face-provider factories and
 * settings-control factories per system sync Guid.
 */
using System;
using Gardalor;
using Gardalor.ExternalSystemSync;

public interface IExternalSystemService : IService
{
    void SetExternalSystemName(Guid externalSystemTypeId, string externalSystemServiceProfileName);
    void RegisterSystemSyncFactory(Guid systemSyncId, IExternalFaceProviderFactory externalFaceProviderFactory);
    void RegisterSettingsControl(Guid systemSyncId, IExternalSystemSettingsControlFactory externalServerSettingsControl);
}
