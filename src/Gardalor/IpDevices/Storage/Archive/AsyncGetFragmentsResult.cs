using System;
using System.Collections.Generic;

namespace Gardalor.IpDevices.Storage.Archive
{
    /// <summary>
    /// The answer to IDeviceArchiveController.GetFragmentsAsync: the interval asked for and the
    /// fragments found in it.
    /// </summary>
    public delegate void AsyncGetFragmentsResult(DateTime startTime, DateTime endTime, List<ArchiveFragment> fragments);
}
