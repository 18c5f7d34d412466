/*
 * Receives time reports and text messages.
 */
using System;

public interface IStatusReporter
{
	void ReportTime(DateTime time);

	void ReportMessage(string message);
}
