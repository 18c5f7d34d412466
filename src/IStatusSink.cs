using System;

public interface IStatusSink
{
    void SetTime(DateTime time);
    void SetName(string name);
}
