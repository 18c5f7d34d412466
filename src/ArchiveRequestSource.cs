/// <summary>
/// The product type of an edition: the name that product titles show for it.
/// </summary>
public interface ArchiveRequestSource
{
    string Name { get; }
}
