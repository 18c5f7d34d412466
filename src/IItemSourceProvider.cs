/// <summary>
/// Contract that hands out an IRangeBounds as the item source.
/// </summary>
public interface IItemSourceProvider
{
    IRangeBounds GetItemSource();
}
