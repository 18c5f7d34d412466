using System;
using System.Collections.Generic;
using Gardalor.ExternalSystemSync;

public partial class ExternalSystemModule
{
	/// <summary>
	/// Keeps what plugins register for external systems: their names and factories by system id.
	/// </summary>
	private partial class ExternalSystemStub
	{
		private readonly Dictionary<Guid, string> _systemNames = new Dictionary<Guid, string>();
		private readonly Dictionary<Guid, IExternalFaceProviderFactory> _faceProviderFactories = new Dictionary<Guid, IExternalFaceProviderFactory>();
		private readonly Dictionary<Guid, IExternalSystemSettingsControlFactory> _settingsControlFactories = new Dictionary<Guid, IExternalSystemSettingsControlFactory>();

		public void RegisterExternalSystem(Guid systemId, string systemName)
		{
			_systemNames[systemId] = systemName;
		}

		public void RegisterFaceProviderFactory(Guid systemId, IExternalFaceProviderFactory factory)
		{
			_faceProviderFactories[systemId] = factory;
		}

		public void RegisterSettingsControlFactory(Guid systemId, IExternalSystemSettingsControlFactory factory)
		{
			_settingsControlFactories[systemId] = factory;
		}
	}
}
