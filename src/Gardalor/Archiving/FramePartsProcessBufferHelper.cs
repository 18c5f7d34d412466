/*
 * Buffers frame-part search results for one request. The abstract base keeps the request id and
 * the callback that fetches the next portion. The forward variant's EnqueueNext calls that
 * callback once per invocation and queues its link and status as a FramePartResult.
 */
using Gardalor.Archiving;
using System;
using System.Collections.Concurrent;

namespace Gardalor.Archiving
{
    public abstract class FramePartsProcessBufferHelper : BufferHelper<FramePartResult>
    {
        public Guid reqId;

        protected ArchiveFramePartHandler getFramePortion;

        public FramePartsProcessBufferHelper(Guid srcId, int bufferSize, int queueMaxSize, Guid reqId,
            ArchiveFramePartHandler getFramePortion)
            : base(srcId, bufferSize, queueMaxSize)
        {
            this.reqId = reqId;
            this.getFramePortion = getFramePortion;
        }
    }

    public class FramePartsForwardProcessBufferHelper : FramePartsProcessBufferHelper
    {
        public FramePartsForwardProcessBufferHelper(Guid srcId, int bufferSize, int queueMaxSize, Guid reqId,
            ArchiveFramePartHandler getFramePortion)
            : base(srcId, bufferSize, queueMaxSize, reqId, getFramePortion)
        {
        }

        /// <summary>
        /// Returns 1 after queuing exactly one result, or -1 after logging any exception from the
        /// callback or the queue; the link may be null and is still queued.
        /// </summary>
        protected override int EnqueueNext()
        {
            try
            {
                FramePartLink link;

                ArchiveFramePartResultStatus searchStatus;

                getFramePortion(reqId, out link, out searchStatus);

                this.dataQueue.Enqueue(new FramePartResult(link, searchStatus));

                return 1;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");

                return -1;
            }
        }
    }
}
