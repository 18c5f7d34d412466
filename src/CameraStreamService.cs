/*
 * Turns frames pushed into a per-camera queue into NewRawFrame events for the main stream. The
 * constructor registers its queue with the frame sink under the camera id. StartStream launches a
 * long-running loop that awaits each queued frame and raises the event. StopStream cancels that
 * loop's token and swaps in a fresh source so a later StartStream can start a new loop. The
 * capability, archive, output and PTZ members return null, and the sound and release methods do
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

using Gardalor;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.Util.TaskUtility;

public class CameraStreamService : ICameraServiceProvider
{
	public event NewRawFrameEventHandler NewRawFrame;
	public event NewRawEventHandler NewRawEvent;

	/// <summary>
	/// Written to by the sink through AttachFrameQueue and read only by the receive loop.
	/// </summary>
	private readonly AsyncDataQueue<RawFrame> _dataQueue = new AsyncDataQueue<RawFrame>(50, false, false);
	/// <summary>
	/// Replaced on each StopStream, so each loop started afterwards gets a token that is not yet
	/// cancelled.
	/// </summary>
	private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

	public CameraStreamService(Guid cameraId, IRawFrameSink frameReceiver)
	{
		frameReceiver.AttachFrameQueue(cameraId, _dataQueue);
	}

	public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
	{
		return null;
	}

	public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult)
	{
		return null;
	}

	public IDeviceArchiveController GetDeviceArchiveController()
	{
		return null;
	}

	public IDigitalOutputsController GetDigitalOutputsController()
	{
		return null;
	}

	public IPtzController GetPtzController()
	{
		return null;
	}

	public bool IsStreamActive(ChannelStreamTypes streamType)
	{
		return true;
	}

	public void Release()
	{
	}

	public void SendSound(RawSoundFrame frame)
	{
	}

	public void StartStream(ChannelStreamTypes channelStreamType)
	{
		// Only the main stream is handled; other stream types are ignored here and in StopStream.
		if (channelStreamType != ChannelStreamTypes.MainStream)
		{
			return;
		}

		// The token is captured before launch so the loop keeps the token it started with after
		// StopStream replaces the source.
		var token = _cancellationTokenSource.Token;
		TaskLauncher.RunLongRunningTaskAsync(() => ReceiveFramesAsync(token), token, "Exception during task execution");
	}

	public void StopStream(ChannelStreamTypes channelStreamType)
	{
		if (channelStreamType != ChannelStreamTypes.MainStream)
		{
			return;
		}

		_cancellationTokenSource.Cancel();
		_cancellationTokenSource = new CancellationTokenSource();
	}

	private async void ReceiveFramesAsync(CancellationToken cancellationToken)
	{
		try
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				var frame = await _dataQueue.DequeueAsync(cancellationToken);
				// Checked again after the wait so that a frame returned as cancellation arrives is
				// not raised.
				if (cancellationToken.IsCancellationRequested)
				{
					break;
				}

				NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(ChannelStreamTypes.MainStream, frame));
			}
		}
		catch (Exception ex)
		{
			// Any exception from dequeuing or from an event handler ends the loop and is logged
			// here.
			ErrorLogger.LogError(ex, "Произошла ошибка при передаче кадров. {831E6450-420A-4AD9-B8CA-2C1E54CAE9C6}");
		}
	}
}
