/*
 * Receives a timeline position as a DateTime and a text label.
 */
using System;

public interface ITimelineSink
{
    void SetPosition(DateTime implicitTimeStamp);

    void SetLabel(string file);
}
