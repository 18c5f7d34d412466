/*
 * Checks whether a time range, or a frame rate, is within a window at a given speed.
 */
using System;

public interface ITimeWindowChecker
{
    bool IsWithinWindow(DateTime begin, DateTime end, double speed);
    bool IsWithinWindow(int frameRate, double speed);
}
