/*
 * Accepts either a time value or a text string for output.
 */
using System;

public interface ITimeTextSink
{
    void WriteTime(DateTime time);

    void WriteText(string text);
}
