using System;
using System.Collections.Generic;
using Gardalor.Avi;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Settings of one archive export: the channels and the output file of each (matched by
	/// index), the time range, the format (the raw Z format or AVI with its codecs) and whether
	/// sound is exported too.
	/// </summary>
	public class ArchiveExportParameters
	{
		public readonly List<ChannelInfo> Channels;
		public readonly List<string> FileNames;
		public readonly DateTime StartTime;
		public readonly DateTime EndTime;
		/// <summary>
		/// Whether the sound frames are read too (the players' loadSound argument).
		/// </summary>
		public readonly bool LoadSound;
		public readonly bool UseZFormat;
		public readonly bool ExportToOneFile;
		public readonly double FrameRate;
		public readonly AviVideoCodecBase AviVideoCodecBase;
		public readonly AviSoundCodecBase AviSoundCodecBase;

		public ArchiveExportParameters(List<ChannelInfo> channels, List<string> fileNames, DateTime startTime, DateTime endTime,
			bool loadSound, bool useZFormat, bool exportToOneFile, double frameRate,
			AviVideoCodecBase aviVideoCodecBase, AviSoundCodecBase aviSoundCodecBase)
		{
			Channels = channels;
			FileNames = fileNames;
			StartTime = startTime;
			EndTime = endTime;
			LoadSound = loadSound;
			UseZFormat = useZFormat;
			ExportToOneFile = exportToOneFile;
			FrameRate = frameRate;
			AviVideoCodecBase = aviVideoCodecBase;
			AviSoundCodecBase = aviSoundCodecBase;
		}

		/// <summary>
		/// The settings of one channel's own file: the channel and the file name at the index.
		/// </summary>
		public ArchiveExportParameters GetChannelParameters(int channelIndex)
		{
			return new ArchiveExportParameters(new List<ChannelInfo> { Channels[channelIndex] },
				new List<string> { FileNames[channelIndex] }, StartTime, EndTime, LoadSound, UseZFormat,
				ExportToOneFile, FrameRate, AviVideoCodecBase, AviSoundCodecBase);
		}
	}
}
