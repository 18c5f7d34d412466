public interface IConfigProvider
{
	IRunnableService GetRunnableService();
}
