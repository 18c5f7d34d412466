using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Saves the channel's current frame as a JPEG file in a folder.
    /// </summary>
    [Serializable]
    [Guid("530CA783-30A0-4923-BA13-E56AA8B7563A")]
    [ActionGUILocalizedName("Common.Action.SaveFrameAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class SaveFrameAction : InternalAction
    {
        private string folderPath;

        [NonSerialized]
        private IArchiveFrameLookup decodingFrameProvider;

        [NonSerialized]
        private IFrameFactory frameDecodingService;

        [NonSerialized]
        private IArchiveEventsReader archiveEventsReader;

        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value; }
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

        public IArchiveEventsReader ArchiveEventsReader
        {
            get { return archiveEventsReader; }
            set { archiveEventsReader = value; }
        }

        public override bool IsConfigurated => !string.IsNullOrEmpty(folderPath);
        public override bool IsChannelIndependent => false;
        public override string Description => folderPath ?? string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            IDecodedVideoFrame frame;
            if (decodingFrameProvider == null || !decodingFrameProvider.TryGetFrame(chEvent.ChannelId, out frame))
            {
                LogHost.LogErrorMessage("SaveFrameAction: no frame of channel " + chEvent.ChannelId);
                return;
            }

            Directory.CreateDirectory(folderPath);
            var path = Path.Combine(folderPath, string.Format("{0}_{1:yyyyMMdd_HHmmss_fff}.jpg", chEvent.ChannelId, DateTime.Now));
            using (var bitmap = frame.ToBitmap())
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }

            RaiseGenerateEvent(new SaveFrameEvent(path), false);
        }
    }
}
