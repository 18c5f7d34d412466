/*
 * Navigates merged frame parts: the whole sequence, the part for a given time, and the part next
 * to or before a given part.
 */
using System;
using System.Collections.Generic;

public interface ISequenceProvider
{
    IEnumerable<MergedFramePart> GetAll();
    MergedFramePart GetByTime(DateTime time);
    MergedFramePart GetNext(
        MergedFramePart part);
    MergedFramePart GetPrevious(
        MergedFramePart part);
}
