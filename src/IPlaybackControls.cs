/*
 * Contract with start and stop calls and four EventHandler events for start, close, pause and
 * resume.
 */
using System;

public interface IPlaybackControls
{
	void Start();
	void Stop();
	event EventHandler Started;
	event EventHandler Closed;
	event EventHandler Paused;
	event EventHandler Resumed;
}
