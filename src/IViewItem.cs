/// <summary>
/// Internal view item with a label, a settable selection flag and read-only state flags.
/// </summary>
interface IViewItem {
	string Label { get; }
	bool IsSelected { get; set; }
	bool IsEnabled { get; }
	bool IsExpanded { get; }
	bool IsReadOnly { get; }
	bool IsEditable { get; }
	bool IsDirty { get; }
}
