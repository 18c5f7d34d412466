namespace Gardalor.NewArchive
{
    /// <summary>
    /// The parameters of one IMediaStreamBase.Read call. No caller sets or reads a member of it yet.
    /// </summary>
    public sealed class MediaReadParams
    {
    }
}
