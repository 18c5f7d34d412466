// ReSharper disable CheckNamespace

using Gardalor.Analysis;

/// <summary>
/// Bundles the services handed to analysis plugins; each one is set once in a constructor and
/// exposed read-only.
/// </summary>
public class PluginAnalystToolSet : IPluginAnalystToolSet
{
    /// <summary>
    /// Built by the constructor from the common config reader rather than passed in.
    /// </summary>
    readonly Gardalor.IPluginsConfigReader _pluginsConfigReader;
    readonly Gardalor.Archiving.IArchiveEventsReader _archiveEventsReader;
    readonly Gardalor.Services.IImageResizer _imageResizer;
    readonly Gardalor.Services.IImageCreator _imageCreator;
    /// <summary>
    /// Stays null when the four-argument constructor is used.
    /// </summary>
    readonly Gardalor.Analysis.IVideoAnalyticDependency _videoAnalyticDependency;


    public Gardalor.IPluginsConfigReader PluginsConfigReader
    {
        get { return _pluginsConfigReader; }
    }

    public Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader
    {
        get { return _archiveEventsReader; }
    }

    public Gardalor.Services.IImageResizer ImageResizer
    {
        get { return _imageResizer; }
    }

    public Gardalor.Services.IImageCreator ImageCreator
    {
        get { return _imageCreator; }
    }

    public Gardalor.Analysis.IVideoAnalyticDependency VideoAnalyticDependency
    {
        get { return _videoAnalyticDependency; }
    }

    public PluginAnalystToolSet(Gardalor.Config.ICommonConfigReader commonConfigReader, Gardalor.Archiving.IArchiveEventsReader archiveEventsReader, Gardalor.Services.IImageResizer imageResizer, Gardalor.Services.IImageCreator imageCreator)
    {
        // The config reader and its SystemInfoProvider share the same commonConfigReader.
        _pluginsConfigReader = new Gardalor.Config.PluginsConfigReader(commonConfigReader, new Gardalor.Config.SystemInfoProvider(commonConfigReader));
        _archiveEventsReader = archiveEventsReader;
        _imageResizer = imageResizer;
        _imageCreator = imageCreator;
    }

    /// <summary>
    /// Repeats the four-argument setup and adds the video analytic dependency; neither constructor
    /// chains to the other, so any change must be made in both.
    /// </summary>
    public PluginAnalystToolSet(Gardalor.Config.ICommonConfigReader commonConfigReader, Gardalor.Archiving.IArchiveEventsReader archiveEventsReader, Gardalor.Services.IImageResizer imageResizer, Gardalor.Services.IImageCreator imageCreator, Gardalor.Analysis.IVideoAnalyticDependency videoAnalyticDependency)
    {
        _pluginsConfigReader = new Gardalor.Config.PluginsConfigReader(commonConfigReader, new Gardalor.Config.SystemInfoProvider(commonConfigReader));
        _archiveEventsReader = archiveEventsReader;
        _imageResizer = imageResizer;
        _imageCreator = imageCreator;
        _videoAnalyticDependency = videoAnalyticDependency;
    }
}
