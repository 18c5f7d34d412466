/*
 * Lists the known external systems and, for a given system id, creates its face provider factory
 * or its settings control factory.
 */
using Gardalor;
using Gardalor.ExternalSystemSync;
using System;
using System.Collections.Generic;

public interface IExternalSystemProviders : IService
{
    IEnumerable<ExternalSystemDescriptor> GetExternalSystems();
    Gardalor.ExternalSystemSync.IExternalFaceProviderFactory CreateFaceProviderFactory(Guid systemId);
    Gardalor.ExternalSystemSync.IExternalSystemSettingsControlFactory CreateSettingsControlFactory(Guid systemId);
}
