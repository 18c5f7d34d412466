/*
 * Service that lists external system descriptors. For a given system id, it returns that system's
 * face provider factory and settings control factory.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ExternalSystemSync;

public interface IExternalSystemProvider : IService
{
    IEnumerable<ExternalSystemDescriptor> GetSystemDescriptors();
    IExternalFaceProviderFactory GetFaceProviderFactory(Guid systemId);
    IExternalSystemSettingsControlFactory GetSettingsControlFactory(Guid systemId);
}
