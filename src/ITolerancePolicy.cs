/*
 * Checks whether two times, or one integer value, fall within a double tolerance.
 */
using System;

public interface ITolerancePolicy
{
    bool IsWithinTolerance(DateTime first, DateTime second, double tolerance);
    bool IsWithinTolerance(int value, double tolerance);
}
