/// <summary>
/// A module whose Construct, Run and Release calls all do nothing.
/// </summary>
public class PluginModule : IApplicationModule
	{
		public void Construct(IServiceLocator builder)
		{
		}

		public void Run(IMessageWriter writer)
		{
		}

		public void Release()
		{
		}
	}
