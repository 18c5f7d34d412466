using System;

namespace Gardalor.IpDevices
{
    /// <summary>
    /// The streams of a channel, as flags: a mask names several at once (events about a device
    /// connection carry the streams it serves). Names that the several versions give the same
    /// stream share its bit.
    /// </summary>
    [Flags]
    public enum ChannelStreamTypes : long
    {
        None = 0,

        Video = 1L << 0,
        Main = Video,
        MainStream = Video,
        VideoMain = Video,
        VideoMainChannel = Video,
        MainH264 = Video,

        Audio = 1L << 1,
        SoundMainChannel = Audio,

        SubVideo = 1L << 2,
        Sub = SubVideo,
        VideoSub = SubVideo,
        VideoSecondaryChannel = SubVideo,
        SubH264 = SubVideo,

        SubAudio = 1L << 3,
        AudioSub = SubAudio,
        SoundSecondaryChannel = SubAudio,

        AudioOut = 1L << 4,
        SoundOut = AudioOut,
        AudioOutputChannel = AudioOut,

        Archive = 1L << 5,
        ArchiveVideo = Archive,
        VideoArchive = Archive,
        ArchiveVideoStream = Archive,
        Narhiv = Archive,

        ArchiveAudio = 1L << 6,
        SoundArchive = ArchiveAudio,
        NarhivAudio = ArchiveAudio,

        Special = 1L << 7,
        DvrHandler = 1L << 8,
        ForProcessingInDll = 1L << 9,
        AudioSp = 1L << 10,
        VideoSp = 1L << 11,
        RelayVideo = 1L << 12,
        RelayAudio = 1L << 13,
        Alt = 1L << 14,
        AltLite = 1L << 15,
        MainLite = 1L << 16,
        JpegSnapshot = 1L << 17,
        JpegSmallSnapshot = 1L << 18,
        JpegMiddleSnapshot = 1L << 19,
        JpegLargeSnapshot = 1L << 20,
        MainJpeg = 1L << 21,
        SubJpeg = 1L << 22,
        AdditionalVideo = 1L << 23,
        AdditionalAudio = 1L << 24,
        VideoAnalitics = 1L << 25,
        MotionDetectorWorkingFlag = 1L << 26,
        ExternalNotifterWorkingFlag = 1L << 27,
        Cloud = 1L << 28,
        PlaybackOfRealtime = 1L << 29,
        CS_Archive = 1L << 30,
        CSV_Archive = 1L << 31,
        Video2Sub = 1L << 32,
        Audio2Sub = 1L << 33,
        InputAudioSub = 1L << 34,
        ArchiveVideoSub = 1L << 35,
        ArchiveVideo2Sub = 1L << 36,
        ArchiveAudioSub = 1L << 37,
        ArchiveAudio2Sub = 1L << 38,
        ArchiveTelemetryRegSub = 1L << 39,
        ArchiveTelemetryAdvSub = 1L << 40,
        RtspOfflineArchiveVideo = 1L << 41,
        GardalorRtspOfflineArchiveVideo = 1L << 42,
        UserDbHappenAndRequestFtpPhoto = 1L << 43,
        UserDbHappenAndRequestThumbnail = 1L << 44
    }
}
