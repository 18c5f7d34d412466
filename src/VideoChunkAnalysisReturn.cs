/*
 * A result record that pairs a source channel and the ids of the objects found with a channel id
 * and a time.
 */
using System;
using System.Collections.Generic;

internal class VideoChunkAnalysisReturn
{
    #region Public properties
    /// <summary>
    /// Set only by the constructor, while ChannelId and Time remain public writable fields.
    /// </summary>
    public Guid SourceChannelId
    {
        get
        {
            return _sourceChannelId;
        }

        private set
        {
            _sourceChannelId = value;
        }
    }

    /// <summary>
    /// Holds the caller's list itself, not a copy, so later changes made by the caller show here.
    /// </summary>
    public List<int> ObjectIds
    {
        get
        {
            return _objectIds;
        }

        private set
        {
            _objectIds = value;
        }
    }
    #endregion

    #region Public fields
    public Guid ChannelId;

    public DateTime Time;
    #endregion

    #region Public methods
    public VideoChunkAnalysisReturn(Guid sourceChannelId, List<int> objectIds, Guid channelId, DateTime time)
    {
        Time = time;
        ChannelId = channelId;
        SourceChannelId = sourceChannelId;
        ObjectIds = objectIds;
    }
    #endregion
    
    #region Private fields
    private Guid _sourceChannelId;

    private List<int> _objectIds;
    #endregion
}
