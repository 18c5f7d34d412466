/// <summary>
/// Keeps viewer caption settings as mutable service state: a CaptionParameters object and a
/// ViewerTitleInfoType read and written through a Get/Set pair. The constructor starts from a new
/// CaptionParameters object and OnlyChannelName.
/// </summary>
public class CaptionSettingsService : Gardalor.IService, ICaptionSettingsService
{
	private Gardalor.ViewerTitleInfoType _viewerTitleInfoType;

	[System.Runtime.CompilerServices.SpecialName]
	public Gardalor.ViewerTitleInfoType GetViewerTitleInfoType()
	{
		return _viewerTitleInfoType;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetViewerTitleInfoType(Gardalor.ViewerTitleInfoType value)
	{
		_viewerTitleInfoType = value;
	}

	public Gardalor.Config.CaptionParameters CaptionParameters { get; set; }

	public CaptionSettingsService()
	{
		CaptionParameters = new Gardalor.Config.CaptionParameters();
		SetViewerTitleInfoType(Gardalor.ViewerTitleInfoType.OnlyChannelName);
	}
}
