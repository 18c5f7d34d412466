using Gardalor;

/// <summary>
/// Сервис, не выполняющий никаких действий при запуске и остановке.
/// </summary>
internal class NoOpService : IService, IServerLifecycle
	{
		public void StartServices()
		{
		}

		public void StopServices()
		{
		}
	}
