/*
 * Keeps viewer-title settings as a title-info kind in a private field plus a CaptionParameters
 * object. The constructor sets only the caption's kind.
 */
using Gardalor;
using Gardalor.Config;
using System.Windows;

public class ViewerTitleSettings : IService, IViewerTitleSettings
{
  private ViewerTitleInfoType _titleInfoType;

  public CaptionParameters CaptionParameters { get; set; }

  public ViewerTitleInfoType GetTitleInfoType() => this._titleInfoType;

  /// <summary>
  /// Changes only the private field and leaves CaptionParameters.ViewerTitleInfoType unchanged; the
  /// two are not kept in sync.
  /// </summary>
  public void SetTitleInfoType(ViewerTitleInfoType value) => this._titleInfoType = value;

  public ViewerTitleSettings()
  {
    this.CaptionParameters = new CaptionParameters();
    this.CaptionParameters.ViewerTitleInfoType = ViewerTitleInfoType.OnlyChannelName;
  }
}
