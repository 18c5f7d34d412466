using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Raises an event on behalf of an action; generateAlarm also makes it an alarm.
    /// </summary>
    public delegate void GenerateEventDelegate(RawEvent externalEvent, bool generateAlarm);
}
