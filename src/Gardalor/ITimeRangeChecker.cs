/*
 * Contract that checks either a time span or a count against a double limit.
 */
using System;

namespace Gardalor
{
    public interface ITimeRangeChecker
    {
        bool CheckRange(DateTime from, DateTime to, double limit);
        bool CheckRange(int count, double limit);
    }
}
