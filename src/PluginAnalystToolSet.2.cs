/*
 * Exposes two readers, both set once in the constructor: a plugins config reader built from the
 * given common config reader, and the archive events reader stored exactly as passed in.
 */
using Gardalor.Analysis;

/// <summary>
/// Класс полноценного расширения.
/// </summary>
public class PluginAnalystToolSet : Gardalor.Analysis.IPluginAnalystToolSet
{
	private readonly Gardalor.IPluginsConfigReader pluginsConfig;
	public Gardalor.IPluginsConfigReader PluginsConfig { get { return this.pluginsConfig; } }

	private readonly Gardalor.Archiving.IArchiveEventsReader archiveEventsReader;
	public Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader { get { return this.archiveEventsReader; } }

	public PluginAnalystToolSet(Gardalor.Config.ICommonConfigReader commonConfigReader, Gardalor.Archiving.IArchiveEventsReader archiveEventsReader)
	{
		this.pluginsConfig = new Gardalor.Config.PluginsConfigReader(commonConfigReader);
		this.archiveEventsReader = archiveEventsReader;
	}
}
