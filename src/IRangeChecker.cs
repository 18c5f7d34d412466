/*
 * Partial interface with range checks for either a DateTime span or an int, each using a double
 * tolerance.
 */
using System;

public partial interface IRangeChecker
{
    bool IsWithinRange(DateTime start, DateTime end, double tolerance);
    bool IsWithinRange(int value, double tolerance);
}
