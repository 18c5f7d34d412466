using System;

/// <summary>
/// Event data carrying a single item id.
/// </summary>
public class ItemIdEventArgs : EventArgs
{
    /// <summary>
    /// Данные ссылки
    /// </summary>
    private Guid _itemId;

    /// <summary>
    /// Данные ссылки
    /// </summary>
    public Guid ItemId
    {
        get => _itemId;
        set => _itemId = value;
    }
}
