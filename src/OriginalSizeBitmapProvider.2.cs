/*
 * Captures one decoded frame at a given size as a bitmap with its timestamp. Each
 * GetBitmapWithTimeAsync call creates a fresh distributor from the factory, subscribes to its
 * FrameDecoded event and waits on a shared event. The handler for the first frame detaches and
 * disposes that distributor, transforms the frame, stores the bitmap and signals. A lock guards
 * swapping the distributor.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.Util;

internal class OriginalSizeBitmapProvider : IDisposable
{
	private readonly DecoderConfig _info;           //info
	private readonly Func<DecoderConfig, IDecodedVideoDistributor<IMutableVideoFrame>> _decodedVideoDistributorFactoryable;  //decodedVideoDistributorFactoryable
	private IDecodedVideoDistributor<IMutableVideoFrame> _currentVideoDistributor;   //currentVideoDistributor
	private Tuple<Bitmap, DateTime> _bitmapWithTime;           //bitmapWithTime
	private readonly IFrameTransformer _optimalVideoReceiver;            //optimalVideoReceiver
	private readonly object _syncRoot = new object();
	private readonly ManualResetEvent _frameReceived = new ManualResetEvent(false);
	private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

	public OriginalSizeBitmapProvider(
		Int32Size size,
		DecoderConfig decoderBlank,
		Func<DecoderConfig, IDecodedVideoDistributor<IMutableVideoFrame>> decodedVideoDistributorFactoryable,
		IFrameTransformer optimalVideoReceiver)
	{
		_decodedVideoDistributorFactoryable = decodedVideoDistributorFactoryable;
		_optimalVideoReceiver = optimalVideoReceiver;
		if (decoderBlank == null || size == Int32Size.Empty)
			throw new OptimalDecodedVideoReceiverException($"OriginalSizeBitmapProvider: не было отрисовано ни одного кадра.");
		if (decoderBlank.UseGpuDecoding)
			throw new OptimalDecodedVideoReceiverException($"OriginalSizeBitmapProvider: обнаружено использование на видеокарте.");
		// Copies the template config, replacing only the size; GPU decoding is rejected above, so
		// the copied flag is always false.
		_info = new DecoderConfig(size, decoderBlank.StreamType, decoderBlank.RotationMode, decoderBlank.ScaleQuality, decoderBlank.UseGpuDecoding);
	}

	public void Dispose()
	{
		lock (_syncRoot)
		{
			ReleaseDistributor();
		}
		_frameReceived.Close();
		_cancellation.Cancel();
	}

	private void OnFrameDecoded(DecodedFrameStatus status, IMutableVideoFrame frame)
	{
		if (!(frame is IPooledFrame pooledFrame))
			return;
		lock (_syncRoot)
		{
			// Detaching first means only one frame per request is used, and it clears the previous
			// result before the new one is stored.
			ReleaseDistributor();
		}
		try
		{
			using (var bitmapDecoded = pooledFrame.Clone2())
			using (var newDecoded = _optimalVideoReceiver.TryTransformFrame(bitmapDecoded))
			{
				var bitmap = ((IPooledFrame)newDecoded).GetBitmap();
				// Берет время оригинального кадра, не трансформированного.
				_bitmapWithTime = new Tuple<Bitmap, DateTime>(bitmap, ((IFrameMetadata)pooledFrame).Timestamp);
			}
		}
		finally
		{
			// Signalled even when cloning or transforming throws, so the waiter wakes at once and
			// reports the missing bitmap instead of timing out.
			_frameReceived.Set();
		}
	}

	private void ReleaseDistributor()
	{
		if (_currentVideoDistributor != null)
		{
			_currentVideoDistributor.FrameDecoded -= OnFrameDecoded;
			_currentVideoDistributor?.Dispose();
			_currentVideoDistributor = null;
		}
		_bitmapWithTime = null;
	}

	public async Task<Tuple<Bitmap, DateTime>> GetBitmapWithTimeAsync()
	{
		lock (_syncRoot)
		{
			ReleaseDistributor();
			_frameReceived.Reset();
			// Each request gets a new distributor built from the size-adjusted config; the
			// previous one was released just above, which also cleared any old bitmap.
			_currentVideoDistributor = _decodedVideoDistributorFactoryable(_info);
			_currentVideoDistributor.FrameDecoded += OnFrameDecoded;
		}
		// The event is reset before each new distributor is subscribed, so every call waits for
		// its own frame.
		var ok = await _frameReceived.WaitOneAsync(15000, _cancellation.Token);
		if (!ok)
			throw new TimeoutException("GetBitmapWithTimeAsync");
		var bitmap = _bitmapWithTime;  //такая конструкция, чтобы избежать дедлока
		if (bitmap == null)
			throw new OptimalDecodedVideoReceiverException($"GetBitmapWithTimeAsync: не удалось прочитать кадр.");
		return bitmap;
	}
}
