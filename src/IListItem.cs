/// <summary>
/// Internal list entry contract with text, a settable check state and several read-only display
/// flags.
/// </summary>
internal interface IListItem
{
    string Text { get; }

    bool IsChecked { get; set; }

    bool IsEnabled { get; }

    bool IsExpandable { get; }

    bool IsDefault { get; }

    bool IsHidden { get; }

    bool IsSelectable { get; }
}
