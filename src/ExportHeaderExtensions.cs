/*
 * Helpers around an export header and its channel list: reading the integer stored after a
 * stream's marker and version byte without moving the stream, looking up a channel's last saved
 * archive position or frame id, and recording a new position for a channel, creating its entry on
 * first use. Channel lookups take the first entry whose ChannelId matches. ReadHeaderLength, the
 * two lookups and UpdateSavedPos log exceptions and return -1, null or FrameId.Empty or simply
 * stop, instead of throwing.
 */
using System;
using System.Linq;
using System.Windows;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;

internal static class ExportHeaderExtensions
{
    /// <summary>
    /// Returns the 4-byte integer that follows the marker and one byte, the slot where ToBytes puts
    /// BufferSize, or -1 for a null or short stream, a missing marker or a read error; for a
    /// non-null stream the finally block restores the original position.
    /// </summary>
    internal static int ReadHeaderLength(System.IO.Stream stream)
    {
        if (stream == null)
        {
            return -1;
        }
        long pos = stream.Position;
        try
        {
            // With the 6-byte tag this is 6 + 1 + 4 + 1 = 12 bytes that must remain after the
            // current position.
            int minLen = ExportHeader.ExportTag.Length + sizeof(byte) + sizeof(int);
            minLen++;
            if (stream.Length - pos < minLen)
            {
                return -1;
            }
            SignatureScanner idError = new SignatureScanner();
            int len;
            // The scan starts at offset 0, not at the saved position, and len is then used as the
            // absolute offset just past the marker.
            if (!idError.FindMarker(stream, 0, out len))
            {
                return -1;
            }
            stream.Position = len;
            //---
            if (stream.ReadByte() < 0)
            {
                return -1;
            }
            byte[] ret = new byte[4];
            if (stream.Read(ret, 0, 4) == 4)
                return System.BitConverter.ToInt32(ret, 0);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->ReadHeaderLen");
        }
        finally
        {
            stream.Position = pos;
        }
        return -1;
    }
    internal static ArchivePos GetLastArchivePos(this ExportHeader header, Guid channelId, bool isVideo)
    {
        try
        {
            // Linear search keeping the first channel with the requested id.
            ArchivedChannel chosenChannelHdr = null;
            foreach (ArchivedChannel chHdr in header.Channels)
            {
                if (chHdr.ChannelId == channelId)
                {
                    chosenChannelHdr = chHdr;
                    break;
                }
            }
            if (chosenChannelHdr != null)
            {
                // For audio requests the sound position is returned, and it may itself be null.
                return isVideo ? chosenChannelHdr.VideoPos : chosenChannelHdr.SoundPos;
            }
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "MCM->GetLastPos");
        }
        // Null means either no matching channel or an exception during the lookup.
        return null;
    }
    internal static FrameId GetLastFrameId(this ExportHeader header, Guid channelId, bool isVideo)
    {
        try
        {
            ArchivedChannel chosenChannelHdr = null;
            foreach (ArchivedChannel chHdr in header.Channels)
            {
                if (chHdr.ChannelId == channelId)
                {
                    chosenChannelHdr = chHdr;
                    break;
                }
            }
            if (chosenChannelHdr != null)
            {
                return isVideo ? chosenChannelHdr.LastVideoFrameId : chosenChannelHdr.LastSoundFrameId;
            }
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "MCM->GetLastFrameId");
        }
        // FrameId.Empty covers both an unknown channel and a failed lookup.
        return FrameId.Empty;
    }
    internal static void UpdateSavedPos(this ExportHeader header, Guid channelId, bool isVideo, RotationModes rotationMode, DateTime time, ArchivePos pos, FrameId frameId, string channelName,
        byte[] fishEyeSettingsBytes)
    {
        try
        {

            ArchivedChannel chosenChannelHdr = null;
            foreach (ArchivedChannel chHdr in header.Channels)
            {
                if (chHdr.ChannelId == channelId)
                {
                    chosenChannelHdr = chHdr;
                    break;
                }
            }
            // The first update for an unknown id adds a new channel entry to the header.
            if (chosenChannelHdr == null)
            {
                chosenChannelHdr = new ArchivedChannel()
                {
                    ChannelId = channelId
                };
                header.Channels.Add(chosenChannelHdr);
            }
            if (isVideo)
            {
                chosenChannelHdr.ArchiveRotationMode = rotationMode;
                // The first position and time are set only once, by the first video update for
                // this channel.
                if (chosenChannelHdr.FirstArchivePos == null)
                {
                    chosenChannelHdr.FirstArchivePos = pos;
                    chosenChannelHdr.FirstArchiveTime = time;
                }
                chosenChannelHdr.VideoPos = pos;
                chosenChannelHdr.LastArchiveTime = time;
                chosenChannelHdr.LastVideoFrameId = frameId;
                if (fishEyeSettingsBytes != null)
                {
                    WriteFishEyeSettings(chosenChannelHdr, fishEyeSettingsBytes);
                }
            }
            else
            {
                // Audio seeds VideoPos and VideoTime only while no video position is set; later
                // video updates overwrite VideoPos.
                if (chosenChannelHdr.VideoPos == null)
                {
                    chosenChannelHdr.VideoPos = pos;
                    chosenChannelHdr.VideoTime = time;
                }
                chosenChannelHdr.SoundPos = pos;
                chosenChannelHdr.SoundTime = time;
                chosenChannelHdr.LastSoundFrameId = frameId;
            }
            // The name is overwritten on every update, video or audio.
            chosenChannelHdr.ChannelName = channelName;
        }
        catch (System.Exception ex)
        {
            // The exception is swallowed, so any fields assigned before the failure stay changed.
            LogHost.LogException(ex, "MCM->UpdateSavedPos");
        }
    }
    private static void WriteFishEyeSettings(ArchivedChannel zoomChannel, byte[] settingsBlob)
    {
        // A blob that deserializes to null leaves the channel unchanged.
        var boxedSettings = SerializationHelper.TryDeserialize(settingsBlob);
        if (boxedSettings == null)
            return;

        var props = boxedSettings.GetType().GetProperties();
        // Single needs exactly one match for each of the three lookups, with names matched
        // ignoring case; zero or several matches throw, as do a radius not boxed as double or a
        // position not boxed as int, and the exception reaches UpdateSavedPos's catch after its
        // video fields are already set.
        var pointProp = props.Single(prop => prop.PropertyType == typeof(Point));
        var radiusProp = props.Single(prop => prop.Name.ToLowerInvariant().Contains("radius"));
        var positionProp = props.Single(prop => prop.Name.ToLowerInvariant().Contains("position"));

        var zoomCenter = (Point)pointProp.GetValue(boxedSettings);
        var radius = (double)radiusProp.GetValue(boxedSettings);
        var position = (int)positionProp.GetValue(boxedSettings);

        // The zoom values go into fields of other names: centre X and Y into Speed and Brightness,
        // radius into Contrast, position into Volume.
        zoomChannel.Speed = (float)zoomCenter.X;
        zoomChannel.Brightness = (float)zoomCenter.Y;
        zoomChannel.Contrast = (float)radius;
        // In an unchecked context the byte cast keeps only the low 8 bits, so a position of 300 is
        // stored as 44.
        zoomChannel.Volume = (byte)position;
    }
}
