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
        /// Returns the 4-byte length that follows the header signature and one byte, or -1 on null,
        /// short input, a missing header or an error. The stream position is always restored.
        /// </summary>
        internal static int ReadHeaderLength(Stream a)
        {
            if (a == null)
            {
                return -1;
            }


            long b = a.Position;

            try
            {
                // Minimum bytes: the signature, one byte, the 4-byte length and one more byte. For
                // example, an 8-byte signature needs 14 bytes.
                int d =
                    ArchiveState.Signature.Length +
                    1 + 4;

                d++;


                if (a.Length - b < d)
                {
                    return -1;
                }


                ArchiveHeaderReader s =
                    new ArchiveHeaderReader();

                int p;
                // The search starts at offset 0 whatever the current position, but the size check
                // above counts only the bytes after the current position.
                if (!s.TryFindHeader(a, 0, out p))
                {
                    return -1;
                }


                a.Position = p;

                if (a.ReadByte() < 0)
                {
                    return -1;
                }


                byte[] x = new byte[4];
                if (a.Read(x, 0, 4) == 4)
                {
                    // Uses the machine's byte order, as BitConverter does.
                    return BitConverter.ToInt32(x, 0);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log(e, "MCM->ReadHeaderLen");
            }
            finally
            {
                a.Position = b;
            }


            return -1;
        }

        /// <summary>
        /// d picks the primary position when true and the secondary one when false. An unknown
        /// channel gives null.
        /// </summary>
        internal static ArchivePos GetLastArchivePos(this ArchiveState a, Guid b, bool d)
        {
            try
            {
                SavedPosition f = null;

                foreach (SavedPosition t in a.SavedPositions)
                {
                    if (t.ChannelId == b)
                    {
                        f = t;

                        break;
                    }
                }


                if (f != null)
                {
                    return d ?
                        f.PrimaryLastPos :
                        f.SecondaryLastPos;
                }
            }
            catch (Exception x)
            {
                ErrorLogger.Log(x, "MCM->GetLastPos");
            }

            return null;
        }

        /// <summary>
        /// An unknown channel, or an error, gives FrameId.Empty.
        /// </summary>
        internal static FrameId GetLastFrameId(this ArchiveState a, Guid b, bool d)
        {
            try
            {
            	SavedPosition f = null;

                foreach (SavedPosition t in a.SavedPositions)
                {
                    if (t.ChannelId == b)
                    {
                        f = t;

                        break;
                    }
                }


                if (f != null)
                {
                    return d ?
                        f.PrimaryLastFrameId :
                        f.SecondaryLastFrameId;
                }
            }
            catch (Exception x)
            {
                ErrorLogger.Log(x, "MCM->GetLastFrameId");
            }

            return FrameId.Empty;
        }

        /// <summary>
        /// Adds a record for the channel if it has none. The first position is kept from the first
        /// update onward, the last position is overwritten each time, and the rotation mode and
        /// camera settings apply only to primary.
        /// </summary>
        internal static void UpdateSavedPos(
            this ArchiveState a,
            Guid b,
            bool d,
            RotationModes e,
            DateTime h,
            ArchivePos i,
            FrameId k,
            string l,
            byte[] m)
        {
            try
            {
            	SavedPosition n = null;

                foreach (SavedPosition p in a.SavedPositions)
                {
                    if (p.ChannelId == b)
                    {
                        n = p;

                        break;
                    }
                }


                if (n == null)
                {
                    n = new SavedPosition { ChannelId = b };

                    a.SavedPositions.Add(n);
                }

                if (d)
                {
                    n.RotationMode = e;

                    if (n.PrimaryFirstPos == null)
                    {
                        n.PrimaryFirstPos = i;
                        n.PrimaryFirstTime = h;
                    }

                    n.PrimaryLastPos = i;
                    n.PrimaryLastTime = h;
                    n.PrimaryLastFrameId = k;

                    if (m != null)
                    {
                        ApplyCameraSettings(n, m);
                    }
                }
                else
                {
                    if (n.SecondaryFirstPos == null)
                    {
                        n.SecondaryFirstPos = i;
                        n.SecondaryFirstTime = h;
                    }

                    n.SecondaryLastPos = i;
                    n.SecondaryLastTime = h;
                    n.SecondaryLastFrameId = k;
                }


                // The name is set for both primary and secondary updates.
                n.SetName(l);
            }
            catch (Exception x)
            {
                ErrorLogger.Log(x, "MCM->UpdateSavedPos");
            }
        }

        /// <summary>
        /// Single throws unless exactly one property matches each pattern; UpdateSavedPos catches
        /// that and logs it.
        /// </summary>
        private static void ApplyCameraSettings(SavedPosition a, byte[] b)
        {
            object v = SerializationHelper.TryDeserialize(b);

            if (v == null)
            {
                return;
            }


            PropertyInfo[] u = v.GetType().GetProperties();

            PropertyInfo s = u.Single(
                prop => prop.PropertyType == typeof(Point));

            PropertyInfo r = u.Single(
                prop => prop.Name.ToLowerInvariant().Contains("radius"));

            PropertyInfo q = u.Single(
                prop => prop.Name.ToLowerInvariant().Contains("position"));


            Point e = (Point) s.GetValue(v);

            float f = (float) e.X;
            float g = (float) e.Y;

            // The radius property must be a boxed double, and the position property a boxed int,
            // or the cast throws.
            float h = (float) (double) r.GetValue(v);

            int p = (int) q.GetValue(v);


            a.SetCenterX(f);
            a.SetCenterY(g);
            a.SetRadius(h);

            // The cast keeps only the low byte; 300, for example, becomes 44.
            a.SetPosition((byte) p);
        }
    }
}
