/*
 * Defines request payloads keyed by a request id. DataWithReqId holds the id, FrameRequestData
 * adds a frame reference and type, and FrameRequestDataWithLink adds the archive link and
 * end-of-archive flag. The linked variant owns its frame: a referenced copy gets its own frame
 * through GetCopy, and Dispose disposes the frame only once, guarded by a volatile flag.
 */
using System;
using System.ServiceModel;

using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [GardalorSerializable]
    public abstract class DataWithReqId
    {
        public Guid reqId;

        public DataWithReqId(Guid reqId)
        {
            this.reqId = reqId;
        }
    }
}

public class FrameRequestData : DataWithReqId
{
    public FrameRef frame;
    public FrameTypes FrameType;

    public FrameRequestData(Guid reqId, FrameTypes frameType, FrameRef frame)
        : base(reqId)
    {
        this.frame = frame;
        this.FrameType = frameType;
    }
}

public class FrameRequestDataWithLink : FrameRequestData, IReferencedData, IDisposable
{
    public FrameLink Link;

    /// <summary>
    /// Left null unless the creator knows whether the archive end was reached.
    /// </summary>
    public bool? IsEndOfArchive;

    private volatile bool disposed;

    public FrameRequestDataWithLink(Guid reqId, FrameTypes frameType, FrameRef frame, FrameLink link, bool? isEndofArchive = null) :
        base(reqId, frameType, frame)
    {
        this.Link = link;
        this.IsEndOfArchive = isEndofArchive;
    }

    public FrameRequestDataWithLink CreateTypedCopy()
    {
        return (FrameRequestDataWithLink)CreateReferencedCopy();
    }

    #region IReferencedData Members

    public IReferencedData CreateReferencedCopy()
    {
        return new FrameRequestDataWithLink(reqId,
            this.FrameType,
            frame != null ? frame.GetCopy() : null,
            this.Link,
            this.IsEndOfArchive
            );
    }

    public void Dispose()
    {
        if (!disposed)
        {
            disposed = true;

            // The frame is read into a local once before the null check and disposal.
            var frame = this.frame;

            if (frame != null)
            {
                frame.Dispose();
            }
        }
    }

    #endregion IReferencedData Members
}
