/*
 * Holds the options for an AVI export, with one output file name per exporting channel. The small
 * holder classes pair a video or sound codec with its format, and the video holder also carries a
 * frame rate. CloneForChannel narrows a multi-channel settings object to a single channel and
 * keeps every other option.
 */
using System;
using System.Collections.Generic;

using Gardalor.Avi;

public class AviExportSettings
{
    public readonly bool LoadSound;
    public readonly DateTime ExportFromTime;
    public readonly DateTime ExportToTime;
    public readonly bool IsRawExport;
    /// <summary>
    /// This list is indexed in step with ExportingChannels, so entry n is the file for channel n.
    /// </summary>
    public readonly List<string> OutFileNames;
    public readonly AviVideoCodecBase AviVideoCodecBase;
    public readonly AviSoundCodecBase AviSoundCodecBase;
    public readonly double VideoFps;
    public readonly bool ExportToOneFile;
    public readonly List<ExportingChannel> ExportingChannels;

    public AviExportSettings(
        List<ExportingChannel> exportingChannels,
        bool loadSound,
        DateTime exportFromTime,
        DateTime exportToTime,
        bool isRawExport,
        List<string> outFileNames,
        double videofps,
        AviVideoCodecBase aviVideoCodecBase,
        AviSoundCodecBase aviSoundCodecBase,
        bool exportToOneFile)
    {
        LoadSound = loadSound;
        ExportFromTime = exportFromTime;
        ExportToTime = exportToTime;
        IsRawExport = isRawExport;
        OutFileNames = outFileNames;
        AviVideoCodecBase = aviVideoCodecBase;
        AviSoundCodecBase = aviSoundCodecBase;
        VideoFps = videofps;
        ExportToOneFile = exportToOneFile;
        ExportingChannels = exportingChannels;
    }

    /// <summary>
    /// Builds new one-element lists from the entries at channelNumber, so both lists must have that
    /// index or an ArgumentOutOfRangeException is thrown. The codec objects are passed on by
    /// reference, not copied. For example, with channels [C0, C1] and files [a, b],
    /// CloneForChannel(1) yields [C1] and [b].
    /// </summary>
    public AviExportSettings CloneForChannel(int channelNumber)
    {
        List<ExportingChannel> exportingChannels = new List<ExportingChannel>();
        exportingChannels.Add(ExportingChannels[channelNumber]);
        List<string> outFileNames = new List<string>() { OutFileNames[channelNumber] };
        return new AviExportSettings(exportingChannels, LoadSound, ExportFromTime, ExportToTime, IsRawExport,
            outFileNames, VideoFps, AviVideoCodecBase, AviSoundCodecBase, ExportToOneFile);
    }
}

internal class VideoStreamInfo
{
    public AviVideoCodecBase Codec;
    public AviVideoFormat Format;
    public double Fps;

    public VideoStreamInfo(AviVideoCodecBase codec, AviVideoFormat format, double fps)
    {
        Codec = codec;
        Format = format;
        Fps = fps;
    }
}

internal class SoundStreamInfo
{
    public AviSoundCodecBase Codec;
    public AviSoundFormat Format;
    public SoundStreamInfo(AviSoundCodecBase codec, AviSoundFormat format)
    {
        Codec = codec;
        Format = format;
    }
}
