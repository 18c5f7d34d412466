using System.ComponentModel;

namespace Gardalor.Archiving.ArchiveExport
{
	/// <summary>
	/// Формат контейнера выгруженного архива (видео и аудио потоки).
	/// </summary>
	public enum ExportType
	{
		/// <summary>
		/// Stream container.
		/// </summary>
		[Description( "GUI.ArchiveExport.McmExportType" )]
		Mcm,
		/// <summary>
		/// MP4 container without timestamps. The value is implicit (1), so changing the order
		/// renumbers the formats.
		/// </summary>
		[Description( "GUI.ArchiveExport.Mp4NoTimeStampsExportType" )]
		Mp4WithoutTimeStamp,
		/// <summary>
		/// MPEG-4 Part 14.
		/// </summary>
		[Description( "GUI.ArchiveExport.Mp4ExportType" )]
		Mp4,
		/// <summary>
		/// AVI container, implicit value 3.
		/// </summary>
		[Description( "GUI.ArchiveExport.AviExportType" )]
		Avi,
	}
}
