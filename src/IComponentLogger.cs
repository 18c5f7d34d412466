/// <summary>
/// Named logger for a component that writes an info entry from any object.
/// </summary>
public interface IComponentLogger
{
	string Name { get; }
	void LogInfo(object data);
}
