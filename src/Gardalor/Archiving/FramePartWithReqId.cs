/*
 * Carries one frame part found for a request, along with its search status and an optional decoded
 * frame. Disposing it disposes that frame when present, so the holder owns the decoded frame.
 */
using System;
using System.ServiceModel;

using Gardalor;
using Gardalor.Archiving;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [GardalorSerializable]
    public class FramePartWithReqId : DataWithReqId, IDisposable
    {
        public FramePartLink Link;

        public ArchiveFramePartResultStatus SearchStatus;

        public IDecodedFrame MotionObjectFrame;

        public FramePartWithReqId(Guid reqId, FramePartLink link)
            : base(reqId)
        {
            this.Link = link;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (MotionObjectFrame != null)
            {
                MotionObjectFrame.Dispose();
            }
        }

        #endregion IDisposable Members
    }
}
