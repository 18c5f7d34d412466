namespace Gardalor.ArchiveEpisodes
{
	/// <summary>
	/// Статус загрузки эпизода архива.
	/// </summary>
	public enum ArchiveEpisodeUploadStatus
	{
		/// <summary>
		/// SuccessfullyUploaded is 0 and so is the default status.
		/// </summary>
		SuccessfullyUploaded,
		UploadPaused,
		Unauthorized,
		FragmentNotFound,
		NotEnoughSpace,
		ConnectionLost,
		UnknownError,
		QueueError,
		ArchiveNotFound
	}
}
