/*
 * Mutable holder for viewer title settings, exposed to callers through get and set pairs.
 */
using Gardalor;
using Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
  public class ViewerTitleSettings : IViewerTitleProvider, GisLogging.IAuthStateListener
  {
    private ViewerTitleInfoType titleInfoType;
    private CaptionParameters captionParameters;

    public ViewerTitleInfoType GetTitleInfoType()
    {
      return this.titleInfoType;
    }

    public void SetTitleInfoType(ViewerTitleInfoType titleInfoType)
    {
      this.titleInfoType = titleInfoType;
    }

    public CaptionParameters GetCaptionParameters()
    {
      return this.captionParameters;
    }

    public void SetCaptionParameters(CaptionParameters captionParameters)
    {
      this.captionParameters = captionParameters;
    }

    /// <summary>
    /// Defaults are a new CaptionParameters and OnlyChannelName, assigned through the setters, so a
    /// fresh instance does not return null from GetCaptionParameters.
    /// </summary>
    public ViewerTitleSettings()
    {
      this.SetCaptionParameters(new CaptionParameters());
      this.SetTitleInfoType(ViewerTitleInfoType.OnlyChannelName);
    }
  }
}
