using System;

namespace Gardalor.IpDevices
{
    /// <summary>
    /// The streams of a channel, as flags: a mask names several at once (events about a device
    /// connection carry the streams it serves). Every name has a value of its own, since callers
    /// key dictionaries by each value of the enum; Archive is the video and sound of the archive
    /// together.
    /// </summary>
    [Flags]
    public enum ChannelStreamTypes : ulong
    {
        None = 0,
        Video = 1UL << 0,
        Audio = 1UL << 1,
        Main = 1UL << 2,
        MainStream = 1UL << 3,
        VideoMain = 1UL << 4,
        VideoMainChannel = 1UL << 5,
        MainH264 = 1UL << 6,
        MainJpeg = 1UL << 7,
        MainLite = 1UL << 8,
        SoundMainChannel = 1UL << 9,
        Sub = 1UL << 10,
        SubVideo = 1UL << 11,
        SubAudio = 1UL << 12,
        VideoSub = 1UL << 13,
        AudioSub = 1UL << 14,
        VideoSecondaryChannel = 1UL << 15,
        SoundSecondaryChannel = 1UL << 16,
        SubH264 = 1UL << 17,
        SubJpeg = 1UL << 18,
        Alt = 1UL << 19,
        AltLite = 1UL << 20,
        AudioOut = 1UL << 21,
        SoundOut = 1UL << 22,
        AudioOutputChannel = 1UL << 23,
        ArchiveVideo = 1UL << 24,
        ArchiveAudio = 1UL << 25,
        VideoArchive = 1UL << 26,
        SoundArchive = 1UL << 27,
        ArchiveVideoStream = 1UL << 28,
        Narhiv = 1UL << 29,
        NarhivAudio = 1UL << 30,
        CS_Archive = 1UL << 31,
        CSV_Archive = 1UL << 32,
        Special = 1UL << 33,
        DvrHandler = 1UL << 34,
        ForProcessingInDll = 1UL << 35,
        AudioSp = 1UL << 36,
        VideoSp = 1UL << 37,
        RelayVideo = 1UL << 38,
        RelayAudio = 1UL << 39,
        JpegSnapshot = 1UL << 40,
        JpegSmallSnapshot = 1UL << 41,
        JpegMiddleSnapshot = 1UL << 42,
        JpegLargeSnapshot = 1UL << 43,
        AdditionalVideo = 1UL << 44,
        AdditionalAudio = 1UL << 45,
        VideoAnalitics = 1UL << 46,
        MotionDetectorWorkingFlag = 1UL << 47,
        ExternalNotifterWorkingFlag = 1UL << 48,
        Cloud = 1UL << 49,
        PlaybackOfRealtime = 1UL << 50,
        Video2Sub = 1UL << 51,
        Audio2Sub = 1UL << 52,
        InputAudioSub = 1UL << 53,
        ArchiveVideoSub = 1UL << 54,
        ArchiveVideo2Sub = 1UL << 55,
        ArchiveAudioSub = 1UL << 56,
        ArchiveAudio2Sub = 1UL << 57,
        ArchiveTelemetryRegSub = 1UL << 58,
        ArchiveTelemetryAdvSub = 1UL << 59,
        RtspOfflineArchiveVideo = 1UL << 60,
        GardalorRtspOfflineArchiveVideo = 1UL << 61,
        UserDbHappenAndRequestFtpPhoto = 1UL << 62,
        UserDbHappenAndRequestThumbnail = 1UL << 63,
        Archive = ArchiveVideo | ArchiveAudio
    }
}
