/// <summary>
/// Holds caption settings as a service, with the constructor setting new CaptionParameters and
/// OnlyChannelName as the title info type.
/// </summary>
public class CaptionViewer : Gardalor.IService, ICaptionSettingsHolder
{
    private Gardalor.ViewerTitleInfoType _viewerTitleInfoType;

    public Gardalor.ViewerTitleInfoType ViewerTitleInfoType
    {
        get { return _viewerTitleInfoType; }
        set { _viewerTitleInfoType = value; }
    }

    public Gardalor.Config.CaptionParameters CaptionParameters { get; set; }

    public CaptionViewer()
    {
        // Created up front so CaptionParameters is not null until a caller assigns another value.
        CaptionParameters = new Gardalor.Config.CaptionParameters();
        ViewerTitleInfoType = Gardalor.ViewerTitleInfoType.OnlyChannelName;
    }
}
