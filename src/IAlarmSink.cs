/*
 * Contract with one member taking a timestamp and one taking a text message, both returning
 * nothing.
 */
using System;

public interface IAlarmSink
{
	void RaiseAlarm(DateTime time);
	void LogAlarm(string message);
}
