using System;

public interface IIntervalChecker
{
    bool IsWithinInterval(DateTime start, DateTime end, double interval);
    bool IsWithinInterval(int tickCount, double interval);
}
