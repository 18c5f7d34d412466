/*
 * Reads a header length field from an archive stream, and keeps saved playback positions for each
 * channel on an ArchiveState. ReadHeaderLength finds the header with ArchiveHeaderReader, skips
 * one byte, reads a four-byte integer and then puts the stream position back where it was. The
 * three extension methods find a channel's entry by scanning SavedPositions for the first
 * SavedPosition with a matching ChannelId. The getters return null or FrameId.Empty when there is
 * no match, while UpdateSavedPos adds a new entry. Video updates can also copy fish-eye settings
 * that are deserialized from bytes and read by reflection. Each public method logs and swallows
 * its exceptions.
 */
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ActiveDirectoryAuthentication
{
    static class ArchiveExtensions
    {

        /// <summary>
        /// Returns -1 in each of these cases: a null stream, too few bytes remaining, no header
        /// found, end of stream right after the header, a short read of the length bytes, or any
        /// exception.
        /// </summary>
        internal static int ReadHeaderLength(Stream stream)
        {
            if (stream == null)
            {
                return -1;
            }


            // The finally block restores this position, so the caller's stream position is
            // unchanged on every path after this line, including a successful return.
            long startPosition = stream.Position;

            try
            {
                // The minimum is the signature length plus 1 + 4, plus one more added below; with
                // a 4-byte signature, 10 bytes must remain.
                int minLength =
                    ArchiveState.Signature.Length +
                    1 + 4;

                minLength++;


                // This counts the bytes left after the caller's position, not the total stream
                // length.
                if (stream.Length - startPosition < minLength)
                {
                    return -1;
                }


                ArchiveHeaderReader headerReader =
                    new ArchiveHeaderReader();

                int headerPosition;
                // The search starts at offset 0, and the position it returns is then used as an
                // absolute stream position.
                if (!headerReader.TryFindHeader(stream, 0, out headerPosition))
                {
                    return -1;
                }


                stream.Position = headerPosition;

                // One byte at the header position is read and discarded; ReadByte returns -1 at
                // end of stream, which aborts the read.
                if (stream.ReadByte() < 0)
                {
                    return -1;
                }


                byte[] lengthBytes = new byte[4];
                // Read may return fewer than 4 bytes; any short read falls through to -1.
                if (stream.Read(lengthBytes, 0, 4) == 4)
                {
                    // BitConverter uses the machine's byte order; on a little-endian machine the
                    // bytes 10 00 00 00 give 16.
                    return BitConverter.ToInt32(lengthBytes, 0);
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed; after the finally block the method returns -1.
                ErrorLogger.Log(e, "MCM->ReadHeaderLen");
            }
            finally
            {
                stream.Position = startPosition;
            }


            return -1;
        }

        /// <summary>
        /// isVideo picks the primary position when true and the secondary one when false. An unknown
        /// channel gives null.
        /// </summary>
        internal static ArchivePos GetLastArchivePos(this ArchiveState state, Guid channelId, bool isVideo)
        {
            // An exception during the scan is logged, and the method then returns null.
            try
            {
                SavedPosition saved = null;

                // The first entry with a matching channel wins; any later duplicates for the same
                // channel are never seen.
                foreach (SavedPosition position in state.SavedPositions)
                {
                    if (position.ChannelId == channelId)
                    {
                        saved = position;

                        break;
                    }
                }


                if (saved != null)
                {
                    return isVideo ?
                        saved.PrimaryLastPos :
                        saved.SecondaryLastPos;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "MCM->GetLastPos");
            }

            return null;
        }

        /// <summary>
        /// Works like GetLastArchivePos but returns frame ids; an unknown channel or an exception
        /// gives FrameId.Empty instead of null.
        /// </summary>
        internal static FrameId GetLastFrameId(this ArchiveState state, Guid channelId, bool isVideo)
        {
            try
            {
            	SavedPosition saved = null;

                foreach (SavedPosition position in state.SavedPositions)
                {
                    if (position.ChannelId == channelId)
                    {
                        saved = position;

                        break;
                    }
                }


                if (saved != null)
                {
                    return isVideo ?
                        saved.PrimaryLastFrameId :
                        saved.SecondaryLastFrameId;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "MCM->GetLastFrameId");
            }

            return FrameId.Empty;
        }

        /// <summary>
        /// Each call overwrites one side's last position, time and frame id. That side's first
        /// position and time are set only while its first position is still null. Rotation mode and
        /// camera settings change only on video updates, and the name is set on both.
        /// </summary>
        internal static void UpdateSavedPos(
            this ArchiveState state,
            Guid channelId,
            bool isVideo,
            RotationModes rotationMode,
            DateTime time,
            ArchivePos pos,
            FrameId frameId,
            string channelName,
            byte[] fishEyeSettingsBytes)
        {
            try
            {
            	SavedPosition saved = null;

                foreach (SavedPosition position in state.SavedPositions)
                {
                    if (position.ChannelId == channelId)
                    {
                        saved = position;

                        break;
                    }
                }


                if (saved == null)
                {
                    // The new entry goes into the list before its fields are filled, so if a later
                    // step throws, the entry stays in the list with only ChannelId set.
                    saved = new SavedPosition { ChannelId = channelId };

                    state.SavedPositions.Add(saved);
                }

                if (isVideo)
                {
                    saved.RotationMode = rotationMode;

                    // For example, a first video call with pos A and a second with pos B leave
                    // PrimaryFirstPos as A and PrimaryLastPos as B.
                    if (saved.PrimaryFirstPos == null)
                    {
                        saved.PrimaryFirstPos = pos;
                        saved.PrimaryFirstTime = time;
                    }

                    saved.PrimaryLastPos = pos;
                    saved.PrimaryLastTime = time;
                    saved.PrimaryLastFrameId = frameId;

                    if (fishEyeSettingsBytes != null)
                    {
                        // If this throws, the outer catch logs it; the position fields are already
                        // updated, but SetName below is skipped.
                        ApplyCameraSettings(saved, fishEyeSettingsBytes);
                    }
                }
                else
                {
                    if (saved.SecondaryFirstPos == null)
                    {
                        saved.SecondaryFirstPos = pos;
                        saved.SecondaryFirstTime = time;
                    }

                    saved.SecondaryLastPos = pos;
                    saved.SecondaryLastTime = time;
                    saved.SecondaryLastFrameId = frameId;
                }


                saved.SetName(channelName);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "MCM->UpdateSavedPos");
            }
        }

        /// <summary>
        /// Each Single call throws unless exactly one property matches. That exception reaches the
        /// catch in UpdateSavedPos.
        /// </summary>
        private static void ApplyCameraSettings(SavedPosition saved, byte[] settingsBytes)
        {
            // A null result leaves the saved position's camera fields unchanged.
            object settings = SerializationHelper.TryDeserialize(settingsBytes);

            if (settings == null)
            {
                return;
            }


            PropertyInfo[] properties = settings.GetType().GetProperties();

            PropertyInfo pointProperty = properties.Single(
                prop => prop.PropertyType == typeof(Point));

            // Name matching ignores case, so "Radius" and "innerRADIUS" both count as a match.
            PropertyInfo radiusProperty = properties.Single(
                prop => prop.Name.ToLowerInvariant().Contains("radius"));

            PropertyInfo positionProperty = properties.Single(
                prop => prop.Name.ToLowerInvariant().Contains("position"));


            Point center = (Point) pointProperty.GetValue(settings);

            float centerX = (float) center.X;
            float centerY = (float) center.Y;

            // The boxed value must be a double: it is unboxed to double first, then narrowed to
            // float, and any other boxed type throws InvalidCastException.
            float radius = (float) (double) radiusProperty.GetValue(settings);

            int position = (int) positionProperty.GetValue(settings);


            saved.SetCenterX(centerX);
            saved.SetCenterY(centerY);
            saved.SetRadius(radius);

            // In an unchecked context the narrowing keeps only the low byte, so 300 becomes 44.
            saved.SetPosition((byte) position);
        }
    }
}
