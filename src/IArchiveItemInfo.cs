/*
 * Read-only descriptor of an archive item: numeric id, display text and four text fields.
 */
using Gardalor.Logger;

#pragma warning disable 612

public interface IArchiveItemInfo
{
    int ItemId { get; }

    string GetDisplayText();

    string Title { get; }
    string Description { get; }
    string Source { get; }
    string Category { get; }
}
