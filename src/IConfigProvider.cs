/// <summary>
/// Service that hands out a runnable service.
/// </summary>
public interface IConfigProvider : Gardalor.IService
{
	IRunnableService GetRunnableService();
}
