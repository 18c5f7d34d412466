namespace Gardalor.Archiving.ArchiveExport
{
	/// <summary>
	/// Варианты ffmpeg-вызовов
	/// </summary>
	internal enum FFmpegAppType
	{
		/// <summary>
		/// Просто запись stream'а в файл
		/// </summary>
		StreamWrite,

		/// <summary>
		/// С микшированием потоков из нескольких источников
		/// </summary>
		StreamMuxing,

		/// <summary>
		/// Склейка нескольких файлов с удалением дубликатов/преразрыва по времени
		/// </summary>
		FilesConcatenation,

		VideoEncoding
	}
}
