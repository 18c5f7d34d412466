using System;

namespace Gardalor.ArchiveEpisodes
{
	/// <summary>
	/// Кадр в конце видеоархива
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public class EndOfArchiveFrame
	{
	}
}
