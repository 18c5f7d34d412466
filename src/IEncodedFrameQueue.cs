/*
 * Disposable queue that returns encoded frames, waiting by default or up to a given timeout.
 */
using System;

public interface IEncodedFrameQueue: IDisposable  {
	IEncodedFrame Query(bool wait = true);
	IEncodedFrame Query(int timeout);
}
