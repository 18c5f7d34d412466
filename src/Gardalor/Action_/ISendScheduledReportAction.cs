/*
 * Action identified by an id, with an Initialize step taking a host and a method that produces the
 * scheduled report settings to send.
 */
using System;
using System.Collections.Generic;
using Gardalor.ScheduledReports;

namespace Gardalor.Action_
{
    public interface ISendScheduledReportAction {
        Guid ActionId { get; }

        void Initialize(IActionHost host);

        IEnumerable<IScheduledReportSettingsForSend> CreateReportSettingsForSend();
    }
}
