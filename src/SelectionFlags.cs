/// <summary>
/// Pair of public flags that mark an item as active and as selected.
/// </summary>
internal struct SelectionFlags
{
    public bool IsActive;
    public bool IsSelected;
}
