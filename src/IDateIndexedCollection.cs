/// <summary>
/// Collection of date items supporting add, remove, lookup at a point in time and enumeration.
/// </summary>
public interface IDateIndexedCollection {
    IDateItem AddItem(IDateItem item);

	IDateItem RemoveItem(IDateItem item);

	IDateItem FindItemAt(System.DateTime time);

	System.Collections.Generic.IEnumerable<IDateItem> GetAllItems();
}
