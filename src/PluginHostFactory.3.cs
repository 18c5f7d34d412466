/*
 * Creates the services a plugin host needs. Some are built fresh on each call, and others depend
 * on objects injected through SetDependencies. SetDependencies must run before
 * CreatePluginConfigDataService or CreateTcpClientFactory is used.
 */
using System;
using Gardalor;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.RealTimeFrameProviding;

public class PluginHostFactory : IPluginHostFactory
{
	private IPluginConfigDataService _pluginConfigDataService;
	private ISocketProvider _pushSubsystem;

	public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
	{
		return BytesMemoryManager.Create(maxBufferPoolSize, maxBufferSize);
	}

	public IFileTransactionManager CreateFileTransactionManager()
	{
		return new FileTransactionManager();
	}

	public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams)
	{
		// Before SetDependencies has run, _pushSubsystem is still null and is passed on as null.
		return new TcpClientFactory(_pushSubsystem, conParams);
	}

	/// <summary>
	/// Returns the same injected instance on every call, and throws until dependencies are set.
	/// </summary>
	public IPluginConfigDataService CreatePluginConfigDataService()
	{
		if (_pluginConfigDataService == null)
		{
			throw new GardalorException("Не произведена инъекция зависимостей в класс PluginHostFabric.");
		}

		return _pluginConfigDataService;
	}

	internal void SetDependencies(IPluginConfigDataService pluginConfigDataService, ISocketProvider pushSubsystem)
	{
		// Both arguments are checked before either is assigned, so a failed call leaves the
		// previous dependencies in place.
		if (pluginConfigDataService == null)
		{
			throw new ArgumentNullException("pluginConfigDataService");
		}

		if (pushSubsystem == null)
		{
			throw new ArgumentNullException("pushSubsystem");
		}

		_pluginConfigDataService = pluginConfigDataService;
		_pushSubsystem = pushSubsystem;
	}
}
