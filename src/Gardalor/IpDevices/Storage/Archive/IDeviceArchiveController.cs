using System;
using System.Threading;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Storage.Archive
{
    /// <summary>
    /// The archive kept on a device itself: finds its recorded fragments and sets where and how
    /// its archive stream plays.
    /// </summary>
    public interface IDeviceArchiveController
    {
        /// <summary>
        /// Asks for the fragments between the two times; the answer comes to resultCallback.
        /// Cancelling the returned source stops the request.
        /// </summary>
        CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback);

        void SetPlayParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed);

        ArchiveSubStreamParameters GetPlayParameters();
    }
}
