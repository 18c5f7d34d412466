/*
 * Service contract that builds receivers for archived frames and fragments and reports a channel's
 * actual archive start time. The last two calls take AuthInfo.
 */
using System;

using Gardalor.Archiving;
using Gardalor.Ext.Config;

namespace Gardalor
{
    public interface IArchiveReceiverProvider : Gardalor.IService
    {
        /// <summary>
        /// user and forceServerUrl are optional and default to null.
        /// </summary>
        IFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams,
            IFramesDistributor framesDistributor, int maxBufferedVideoFrames, Gardalor.Config.User user = null,
            string forceServerUrl = null);
        IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo);
        DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo);
    }
}
