/*
 * Holds the caption settings and the viewer title mode as a service, starting from fresh caption
 * parameters and a title showing only the channel name.
 */
using Gardalor.Config;

public partial class ViewerTitleService : Gardalor.IService, ICaptionSettingsProvider
{

    private Gardalor.ViewerTitleInfoType _viewerTitleInfo;
    public Gardalor.ViewerTitleInfoType GetViewerTitleInfo() { return _viewerTitleInfo; }
    public void SetViewerTitleInfo(Gardalor.ViewerTitleInfoType value) { _viewerTitleInfo = value; }



    public Gardalor.Config.CaptionParameters CaptionParameters { get; set; }


    /// <summary>
    /// Defaults are set here so neither getter returns an unset value before a caller changes them.
    /// </summary>
    public ViewerTitleService()
    {
        CaptionParameters = new Gardalor.Config.CaptionParameters();
        SetViewerTitleInfo(Gardalor.ViewerTitleInfoType.OnlyChannelName);
    }

}
