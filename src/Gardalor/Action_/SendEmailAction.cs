using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor.Archiving;
using Gardalor.Email;
using Gardalor.RealTimeFrameProviding;
using Localization;
using MimeKit;

namespace Gardalor.Action_
{
    /// <summary>
    /// Mails a notice of the event, with the channel's current frame if asked, through one of the
    /// configured SMTP servers.
    /// </summary>
    [Serializable]
    [Guid("37953E45-EDCD-4DB7-8B56-32EE309DBE1D")]
    [ActionGUILocalizedName("Common.Action.SendEmailAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class SendEmailAction : InternalAction
    {
        private MailInfo mailInfo;
        private List<SmtpServer> smtpServers;
        private int selectedServerIndex = -1;
        private bool attachFrame;

        [NonSerialized]
        private IArchiveFrameLookup decodingFrameProvider;

        [NonSerialized]
        private IFrameFactory frameDecodingService;

        [NonSerialized]
        private IRtChannelsProvider rtChannelsProvider;

        public MailInfo MailInfo
        {
            get { return mailInfo; }
            set { mailInfo = value; }
        }

        public List<SmtpServer> SmtpServers
        {
            get { return smtpServers; }
            set { smtpServers = value; }
        }

        public int SelectedServerIndex
        {
            get { return selectedServerIndex; }
            set { selectedServerIndex = value; }
        }

        public bool AttachFrame
        {
            get { return attachFrame; }
            set { attachFrame = value; }
        }

        public IArchiveFrameLookup DecodingFrameProvider
        {
            get { return decodingFrameProvider; }
            set { decodingFrameProvider = value; }
        }

        public IFrameFactory FrameDecodingService
        {
            get { return frameDecodingService; }
            set { frameDecodingService = value; }
        }

        public IRtChannelsProvider RtChannelsProvider
        {
            get { return rtChannelsProvider; }
            set { rtChannelsProvider = value; }
        }

        public override bool IsConfigurated => mailInfo != null && mailInfo.IsValid() && smtpServers != null && selectedServerIndex >= 0 && selectedServerIndex < smtpServers.Count;
        public override bool IsChannelIndependent => !attachFrame;
        public override string Description => Strings.Common.Action.EmailToLabel + " " + (mailInfo == null ? string.Empty : mailInfo.AddressTo);

        public override void Run(CoreEvent chEvent)
        {
            var attachments = new List<MimeEntity>
            {
                new TextPart("plain") { Text = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, chEvent.RawEvent == null ? string.Empty : chEvent.RawEvent.GetType().Name, chEvent.ChannelId) }
            };

            IDecodedVideoFrame frame;
            if (attachFrame && decodingFrameProvider != null && decodingFrameProvider.TryGetFrame(chEvent.ChannelId, out frame))
            {
                var jpeg = new MemoryStream();
                using (var bitmap = frame.ToBitmap())
                {
                    bitmap.Save(jpeg, ImageFormat.Jpeg);
                }
                jpeg.Position = 0;
                attachments.Add(new MimePart("image", "jpeg") { Content = new MimeContent(jpeg), ContentDisposition = new ContentDisposition(ContentDisposition.Attachment), ContentTransferEncoding = ContentEncoding.Base64, FileName = "frame.jpg" });
            }

            var smtpServer = smtpServers[selectedServerIndex];
            var sender = new EmailSender(attachments, smtpServer, mailInfo);
            // OAuth only where a token exists and the server is a known mail service, as for reports.
            if (!string.IsNullOrEmpty(smtpServer.AccessToken) && MailServiceResolver.ToMailService(smtpServer.ServerAdress) != Gardalor.Email.MailService.Other)
                sender.SendWithOAuth();
            else
                sender.SendWithPassword();

            RaiseGenerateEvent(new SendEmailEvent(mailInfo.AddressFrom, mailInfo.AddressTo), false);
        }
    }
}
