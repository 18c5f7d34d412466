/*
 * Attaches rendered images to an outgoing mail as inline resources of an HTML body built with
 * MimeKit's BodyBuilder. Each image is encoded into its own MemoryStream, registered as a linked
 * resource with a Content-ID, and the HTML refers to it by that Content-ID.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Gardalor.ScheduledReports.ReportResults;

using MimeKit;

namespace Gardalor.ScheduledReports
{
    partial class MailScheduledReportContentGenerator
    {
        /// <summary>
        /// Adds one multipart body to the mail: the chart's HTML head followed by an inline PNG.
        /// The chart is rebuilt from raw bytes at the size given in the result.
        /// </summary>
        private static void SaveImageToMail(ChartReportResult result, ICollection<MimeEntity> mail)
        {
            var memoryStreamForPicture = new MemoryStream();
            var image = ChartRenderer.GetPictureFromByteArray(result.Size.Width, result.Size.Height, result.ImageBytes);
            image.Save(memoryStreamForPicture, ImageFormat.Png);
            // Save leaves the stream positioned at its end, so it is rewound to let the linked
            // resource be read from the first byte.
            memoryStreamForPicture.Position = 0;

            var builder = new BodyBuilder();

            var contentType = new ContentType("image", "png");
            var entity = builder.LinkedResources.Add("chart.png", memoryStreamForPicture, contentType);
            entity.ContentId = "chart.png";

            // The "cid:" scheme points the img tag at the linked resource, so ContentId
            // "chart.png" yields src="cid:chart.png".
            var htmlBodyText = $"{result.HtmlHead}\n<p><img src=\"cid:{entity.ContentId}\">";
            builder.HtmlBody = htmlBodyText;
            mail.Add(builder.ToMessageBody());
        }

        /// <summary>
        /// The htmlBody must refer to each image as "cid:" plus its dictionary key plus ".jpg". For
        /// example, key "map" is embedded as "cid:map.jpg".
        /// </summary>
        private static MimeEntity GetMessageBodyWithImages(Dictionary<string, Bitmap> bitmapsByName,
                                                           string htmlBody)
        {
            var builder = new BodyBuilder();

            foreach (var pair in bitmapsByName) {
                var memoryStreamForPicture = new MemoryStream();
                pair.Value.Save(memoryStreamForPicture, ImageFormat.Jpeg);
                memoryStreamForPicture.Position = 0;

                var contentType = new ContentType("image", "jpg");
                // The file name and the Content-ID both come from the dictionary key, which keeps
                // them aligned with the references in htmlBody.
                var jpgEntity = builder.LinkedResources.Add(pair.Key + ".jpg", memoryStreamForPicture, contentType);
                jpgEntity.ContentId = pair.Key + ".jpg";
            }

            builder.HtmlBody = htmlBody;
            return builder.ToMessageBody();
        }
    }
}
