/// <summary>
/// Removes an entity identified only by its name string.
/// </summary>
public interface IEntityRemover
{
    void Remove(string name);
}
