/*
 * Static helpers for face-recognition events. The main lookup checks that an event came from an
 * external plugin with face-detection attachments. It then asks that plugin for the stored face,
 * and returns the image together with a clamped similarity percentage and the person's names. The
 * other helpers crop an upper-body region around a detected face, outline the face in red on the
 * frame, decode image bytes, and resize to a fixed width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Analysis.FaceRecognition;
using System.Drawing;
using System.IO;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    public class IdentifiedFacesHelper
    {
        /// <summary>
        /// Output width in pixels for resized face images; the height follows the source aspect
        /// ratio.
        /// </summary>
        private const int FaceFromBaseImageWidth = 200;

        /// <summary>
        /// The out values are reset first, so on every early null return they read 0 and null.
        /// </summary>
        public static Bitmap FindIdentifiedFaceImageOrDefault(IActionHost actionHost, Guid channelId, CoreEvent faceDetectedEvent, out double similarityPercent, out string firstName, out string lastName, bool needResizeFaceImage = false)
        {
            similarityPercent = 0;
            firstName = null;
            lastName = null;
            if (!IsEventFromFaceRecognition(faceDetectedEvent))
            {
                return null;
            }

            try
            {
                // The casts depend on IsEventFromFaceRecognition having already confirmed the
                // initiator and attachment types.
                var faceRecognitionPluginId = ((ExternalEventInitiator)faceDetectedEvent.EventInitiator).ExternalPluginId;
                var faceDetectedEventData = (FaceDetectedNotifyEventAttachments)faceDetectedEvent.RawEvent.GetAttachments();
                var faceId = faceDetectedEventData.FaceId;
                var getFaceCommand = new GetFaceCommand(faceId);
                var channelIds = new List<Guid>() { channelId };
                var pluginResponses = actionHost.SendCommandToPlugin(faceRecognitionPluginId, channelIds, getFaceCommand);
                // Only the first plugin response is used; a missing response or one of another
                // type yields null, and the method returns null.
                var firstResult =  pluginResponses?.Values.FirstOrDefault() as GetFaceCommandResult;
                var faceImageData = firstResult?.FaceImageData;
                if (faceImageData == null)
                {
                    return null;
                }
                // Similarity is a fraction turned into a whole percentage. For example, 0.987
                // gives 98. Out-of-range values such as 1.2 (120) fall back to 0, and exactly 100
                // is shown as 99.
                similarityPercent = Math.Floor(faceDetectedEventData.Similarity*100);

                if (similarityPercent > 100 || similarityPercent < 0)
                {
                    similarityPercent = 0;
                }

                if (similarityPercent == 100)
                {
                    similarityPercent = 99;
                }

                firstName = firstResult.FirstName;
                lastName = firstResult.LastName;
                var bmp = CreateBitmapFromData(faceImageData);

                // Without resizing, the caller owns and must dispose the decoded bitmap.
                if (!needResizeFaceImage)
                {
                    return bmp;
                }

                // The decoded bitmap is disposed once the resized copy exists, so only the copy is
                // returned.
                using (bmp)
                {
                    return ResizeImageToWidth(bmp, FaceFromBaseImageWidth);
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error while getting face image from database");
                return null;
            }
        }

        /// <summary>
        /// True only when the initiator is an ExternalEventInitiator and the raw event's
        /// attachments are FaceDetectedNotifyEventAttachments.
        /// </summary>
        public static bool IsEventFromFaceRecognition(CoreEvent channelEvent)
        {
            var initiator = channelEvent.EventInitiator as ExternalEventInitiator;
            if (initiator == null)
            {
                return false;
            }
            var rawPluginEvent = channelEvent.RawEvent;

            var recEvent = rawPluginEvent.GetAttachments() as FaceDetectedNotifyEventAttachments;
            return recEvent != null;
        }

        /// <summary>
        /// Face coordinates are fractions of the frame and are scaled by the bitmap's size. The
        /// crop is 1.8 times the face width and 2.25 times its height, and the result is resized to
        /// FaceFromBaseImageWidth.
        /// </summary>
        public static Bitmap ExtractUpperBodyRegionByDetectedFaceRegion(Bitmap originalBitmap, FaceDetectedNotifyEventAttachments faceDetectedNotifyEventAttachments)
        {
            if (faceDetectedNotifyEventAttachments == null)
            {
                return null;
            }

            var frameWidth = originalBitmap.Width;
            var frameHeight = originalBitmap.Height;
            var faceWidth = faceDetectedNotifyEventAttachments.FaceWidth * frameWidth;
            var faceHeight = faceDetectedNotifyEventAttachments.FaceHeight * frameHeight;
            var extractedRegionWidth = (int)(faceWidth * 1.8);
            var extractedRegionHeight = (int)(faceHeight * 2.25);
            // The widened box is centred on the face horizontally. For example, in a 1000 px frame
            // with FaceLeft 0.4 and FaceWidth 0.1, the face is 100 px, the box is 180 px, and x =
            // 400 - 40 = 360.
            var x = (int)(faceDetectedNotifyEventAttachments.FaceLeft * frameWidth - (extractedRegionWidth - faceWidth) / 2);
            // The box starts at the face's top edge and extends downward, to take in the upper
            // body.
            var y = (int)(faceDetectedNotifyEventAttachments.FaceTop * frameHeight);

            // Negative origins are moved to 0, then width and height are cut back so the box ends
            // at the frame edge.
            x = x < 0 ? 0 : x;
            y = y < 0 ? 0 : y;
            var exceedForWidth = x + extractedRegionWidth - frameWidth;
            var exceedForHeigth = y + extractedRegionHeight - frameHeight;

            if (exceedForWidth > 0)
            {
                extractedRegionWidth -= exceedForWidth;
            }

            if (exceedForHeigth > 0)
            {
                extractedRegionHeight -= exceedForHeigth;
            }

            // The face rectangle is drawn on the original bitmap before cloning, so the caller's
            // image is altered and the crop shows the outline.
            DrawFaceRegionOnFaceImage(originalBitmap, faceDetectedNotifyEventAttachments);

            var regionToUse = new Rectangle(x, y, extractedRegionWidth, extractedRegionHeight);
            // The cloned region is disposed after resizing, and only the resized copy is returned.
            using (var usePersonRegionBitmap = originalBitmap.Clone(regionToUse, originalBitmap.PixelFormat))
            {
                return ResizeImageToWidth(usePersonRegionBitmap, FaceFromBaseImageWidth);
            }
        }

        public static void DrawFaceRegionOnFaceImage(Bitmap faceImage, FaceDetectedNotifyEventAttachments faceDetectedNotifyEventAttachments)
        {
            if (faceDetectedNotifyEventAttachments == null)
            {
                return;
            }
            var frameWidth = faceImage.Width;
            var frameHeight = faceImage.Height;
            var faceWidth = faceDetectedNotifyEventAttachments.FaceWidth * frameWidth;
            var faceHeight = faceDetectedNotifyEventAttachments.FaceHeight * frameHeight;
            var faceLeftX = faceDetectedNotifyEventAttachments.FaceLeft * frameWidth;
            var faceTopY = faceDetectedNotifyEventAttachments.FaceTop * frameHeight;

            var rectToDrawFaceRegion = new Rectangle((int) faceLeftX, (int) faceTopY, (int) faceWidth, (int) faceHeight);

            using (var g = Graphics.FromImage(faceImage))
            {
                // The pen is 0.5% of the image width; a 1000 px image gets 5, and images under 200
                // px get a width of 0 after truncation.
                var penWidth = (int) (0.005*faceImage.Width);
                var pen = new Pen(Color.Red, penWidth);
                g.DrawRectangle(pen, rectToDrawFaceRegion);
            }
        }

        /// <summary>
        /// The image is copied into a new Bitmap so that it no longer depends on the memory stream,
        /// which is disposed on return.
        /// </summary>
        private static Bitmap CreateBitmapFromData(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return new Bitmap(Image.FromStream(ms));
            }
        }

        /// <summary>
        /// The aspect ratio is kept. For example, 400x300 has a ratio of 1.333, so a width of 200
        /// gives a height of 150. The input bitmap is not disposed here.
        /// </summary>
        private static Bitmap ResizeImageToWidth(Bitmap bitmap, int resultImageWidth)
        {
            var ratio = (double) bitmap.Width/bitmap.Height;
            var resultImageHeight = resultImageWidth/ratio;
            bitmap = new Bitmap(bitmap, new Size(resultImageWidth, (int) resultImageHeight));
            return bitmap;
        }
    }
}
