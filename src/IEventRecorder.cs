using System;

public interface IEventRecorder
{
    void RecordTime(
        DateTime time);

    void RecordMessage(string message);
}
