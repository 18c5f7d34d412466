namespace Gardalor.Modules
{
	using System;

	using Gardalor.Config;
	using Gardalor.Core;

	/// <summary>
	/// Используется когда на верхнем уровне зависимостей необходима настройка, но внутренним классам
	/// необходимо только чтение (т.е. по цепочке зависимостей необходим конфиг, но только для чтения).
	/// </summary>
	/// <typeparam name="TDependImplementation">Класс конфига, который используется для чтения.</typeparam>
	public class CommonTestWithConfigModule<TDependImplementation> : DependentModule<ICommonConfigReader, TDependImplementation>
		where TDependImplementation : ICommonConfigReader
	{
		/// <summary>
		/// Pulls in the shared services module and the config module bound to
		/// TDependImplementation, so modules further down the chain get the config only for
		/// reading.
		/// </summary>
		public override void RegisterModules(IComponentRegistry moduleRegistrator, IEnvironment environment)
		{
			moduleRegistrator.RegisterComponent<CommonServicesModule>();
			moduleRegistrator.RegisterComponent<CommonConfigModule<TDependImplementation>>();
		}
		/// <summary>
		/// There is nothing of its own to register; this module only wires up the dependency chain.
		/// </summary>
		protected override void RegisterServicesWithDep(IServiceContainer serviceRegistrator, IEnvironment environment)
		{ }
	}
}
