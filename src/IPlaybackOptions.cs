/*
 * Internal option with a title, a settable selected flag, and read-only flags for availability,
 * visibility, read-only, default and required.
 */
#pragma warning disable 1591
#pragma warning disable 1591
internal interface IPlaybackOptions
{
    string Title { get; }

    bool IsSelected { get; set; }

    bool IsAvailable { get; }

    bool IsVisible { get; }

    bool IsReadOnly { get; }

    bool IsDefault { get; }

    bool IsRequired { get; }
}
#pragma warning restore 1591
