/*
 * Writes decoded archive frames into an AVI file with one video stream and one sound stream, and
 * keeps them aligned on a shared millisecond timeline. Video frames are decoded, rotated, scaled
 * to the first frame's size, stamped with channel name and time, then appended. Gaps are padded by
 * repeating the last bitmap, or by repeating a fill fragment scaled from a sound frame.
 * _avSpendedTime and _boundSpendedTime hold the video and sound time already written;
 * _avLastFrameTimespan and _soundLastFrameTimespan hold source time, where pauses over three
 * seconds count as one frame. The first video frame and the first sound frame each create their
 * stream. When the file exceeds the size limit, a numbered slice is opened with the same formats.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Gardalor;
using Gardalor.Avi;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving.ArchiveExport;

internal class AviExportFrameSaver : ArchiveExportFrameSaver
{
	/// <summary>
	/// 681574400 bytes is 650 × 1024 × 1024. SplitFileIfTooLarge checks this limit before every
	/// frame.
	/// </summary>
	private const uint _aviLimit = 681574400; // Лимит в 650 МБ на размер файла.

	//кол-во последовательных кадров, завершившихся ошибкой
	private int _failedVideoFrames = 0;
	/// <summary>
	/// Counts consecutive sound decode failures; a successful decode resets it.
	/// </summary>
	private int _failedSoundFrames = 0;
	/// <summary>
	/// The 351st consecutive failure of either kind throws instead of returning Error.
	/// </summary>
	private const int _frameDecodingErrorLimit = 350;

	private readonly IFrameDecoder _syncDecoder;
	private readonly ISoundFrameReader _soundFrameConverter;

	private AviVideoFormat _aviVideoFormat;
	private VideoStreamInfo _videoCodec;
	private AviVideoStream _aviVideoStream;
	private AviWriter _aviWriter;
	/// <summary>
	/// Set by the sound side when it sees a pause first. The next paused video frame then calls
	/// WriteFramesUpToDiff, and any non-pause video delta clears it. _waitMotionSoundFrames works
	/// the same way in the opposite direction.
	/// </summary>
	private bool _waitMotionVideoFrames;
	private bool _waitMotionSoundFrames;

	/// <summary>
	/// Source position of video: the sum of real deltas between video frames, with a pause counted
	/// as one frame interval.
	/// </summary>
	private double _avLastFrameTimespan;
	private double _avSpendedTime; // На сколько смонтировали с учетом кадров заполнения
	private Bitmap _lastVideoBitmap;

	/// <summary>
	/// Milliseconds of sound written, including fill fragments.
	/// </summary>
	private double _boundSpendedTime;
	private AviSoundFormat _aviSoundFormat;
	private AviSoundStream _aviSoundStream;
	private SoundStreamInfo _soundCodec;
	/// <summary>
	/// Fragment repeated to pad sound gaps; each copy advances _boundSpendedTime by
	/// _fillFrameInterval.
	/// </summary>
	private IAudioStream _fillFrame;
	private double _soundLastFrameTimespan;
	/// <summary>
	/// Drift threshold in milliseconds. A stream that lags the other by more than 3000 ms is
	/// padded; a source running ahead of written sound by more than 1500 ms is padded too.
	/// </summary>
	private const double MinDiff = 3000;

	private int _avSliceCounter;

	private double FrameRate
	{
		get
		{
			return _frameRate;
		}
		set
		{
			// Clamps to the range 1 to 100 fps and recomputes the interval; for example, 25 fps
			// gives 40 ms and 0 fps becomes 1 fps, giving 1000 ms.
			_frameRate = Math.Max(value, MinFrameRate);
			if (_frameRate > MaxFrameRate)
			{
				_frameRate = MaxFrameRate;
			}

			_frameInterval = 1000.0 / _frameRate;
		}
	}
	private bool _firstSoundFrame = true;
	private double _soundFrameTimespan = 40;
	private bool _firstFrame = true;
	private double _frameInterval = 1000.0 / DefaultFrameRate;
	private double _fillFrameInterval = 40;
	private RawFrameWrapper _lastSoundFrame;
	private RawFrameWrapper _lastVideoFrame;
	private double _frameRate = DefaultFrameRate;

	private const double DefaultFrameRate = 30.0;
	private const double MinFrameRate = 1.0;
	private const double MaxFrameRate = 100.0;

	public AviExportFrameSaver(
		IFrameDecoder syncDecoder,
		ISoundFrameReader soundFrameConverter,
		Dictionary<Guid, string> channelToName,
		AviExportSettings archiveExportParameters,
		Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame) :
		base(channelToName, archiveExportParameters, onRepresentVideoFrame)
	{
		if (syncDecoder == null)
		{
			throw new ArgumentNullException("syncDecoder");
		}
		if (soundFrameConverter == null)
		{
			throw new ArgumentNullException("soundFrameConverter");
		}

		_syncDecoder = syncDecoder;
		_soundFrameConverter = soundFrameConverter;
		// Assigned through the property so the clamp applies.
		FrameRate = archiveExportParameters.VideoFps;

		// Only the writer is opened here; streams are added when the first frames arrive, because
		// their formats come from decoded data.
		CreateWrite(archiveExportParameters);
	}

	protected override SaveFrameStatus ExportVideoFrame(FrameRef frame)
	{
		using (var decodedFrame = _syncDecoder.DecodeVideoFrame(frame, true))
		{
			if (decodedFrame == null)
			{
				_failedVideoFrames++;

				// Only consecutive failures count, since the counter is reset below.
				if (_failedVideoFrames > _frameDecodingErrorLimit)
				{
					throw new GardalorException("Не могу произвести конвертацию, т.к. не могу продекодировать более 350 подряд идущих кадров.");
				}

				return SaveFrameStatus.Error;
			}

			_failedVideoFrames = 0;

			var bitmap = decodedFrame.ToBitmap();

			// A null bitmap returns Error without touching the failure counter.
			if (bitmap == null)
			{
				return SaveFrameStatus.Error;
			}

			// Rotation comes from the first exporting channel and applies to every frame. A
			// rotation exception is logged and the frame continues unrotated.
			var rotationMode = archiveExportParameters.ExportingChannels.First().RotationMode;
			if (rotationMode != RotationModes.Rotate0)
			{

				try
				{
					switch (rotationMode)
					{
						case RotationModes.Rotate180:
							bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
							break;
						case RotationModes.Rotate270:
							bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
							break;
						case RotationModes.Rotate90:
							bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
							break;
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, "");
				}
			}

			// The first decoded frame, after rotation, fixes the width and height and creates a
			// 24-bit video stream. A 90 or 270 degree rotation therefore yields swapped
			// dimensions.
			if (_firstFrame)
			{
				_firstFrame = false;
				_aviVideoFormat.frameWidth = bitmap.Width;
				_aviVideoFormat.frameHeight = bitmap.Height;
				_aviVideoFormat.frameBitCount = 24;
				_videoCodec = new VideoStreamInfo(archiveExportParameters.AviVideoCodecBase, _aviVideoFormat, FrameRate);
				_aviVideoStream = _aviWriter.AddVideoStream(_videoCodec.Codec, _videoCodec.Fps, _videoCodec.Format);
			}

			// A later frame of a different size is stretched onto a new 24bpp bitmap of the first
			// frame's size, and the original is disposed.
			if (bitmap.Width != _aviVideoFormat.frameWidth || _aviVideoFormat.frameHeight != bitmap.Height)
			{
				var resizedBitmap = new Bitmap(_aviVideoFormat.frameWidth, _aviVideoFormat.frameHeight, PixelFormat.Format24bppRgb);

				using (var graphics = Graphics.FromImage(resizedBitmap))
				{
					graphics.DrawImage(bitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height);
				}

				bitmap.Dispose();
				bitmap = resizedBitmap;
			}

			using (var graphics = Graphics.FromImage(bitmap))
			{
				try
				{
					// A SrcId missing from channelToName throws inside this try; the error is
					// logged and the frame is written without the overlay. The box is
					// str.Length*15/2+4 pixels wide, so 30 characters give 229, and it is 18
					// pixels tall.
					string str = String.Format(" {0}, {1:dd.MM.yyyy HH:mm:ss.fff}", channelToName[frame.SrcId], frame.FrameWrapper.TimeStamp.ToLocalTime());
					graphics.FillRectangle(Brushes.Black, 0, 0, str.Length * 15 / 2 + 4, 18);
					graphics.DrawString(str, new Font("Lucida Console", 12, GraphicsUnit.Pixel), Brushes.White, 0, 4);
				}
				catch (Exception e)
				{
					Logger.Error(e, "");
				}
			}

			if (_lastVideoFrame != null)
			{
				var delta = (frame.FrameWrapper.TimeStamp - _lastVideoFrame.TimeStamp).TotalMilliseconds;
				// A gap over three seconds counts as a pause and adds only one interval of source
				// time, so a 10 s gap at 25 fps adds 40 ms.
				if (delta > _timeSpanPauseDifference.TotalMilliseconds)
				{
					if (_waitMotionVideoFrames)
					{
						WriteFramesUpToDiff();
					}
					else
					{
						_waitMotionSoundFrames = true;
					}

					_avLastFrameTimespan += _frameInterval;
				}
				else
				{
					_waitMotionVideoFrames = false;
					_avLastFrameTimespan += delta;
				}

				// If source time leads written time by more than one interval, the last bitmap is
				// repeated. With a 40 ms interval, 400 written and 500 source, three repeats bring
				// the written time to 520, and the current frame then lands at 560.
				if (_avLastFrameTimespan > _avSpendedTime + _frameInterval)
				{
					while (_avLastFrameTimespan > _avSpendedTime)
					{
						_avSpendedTime += _frameInterval;
						_aviVideoStream.AddFrame(_lastVideoBitmap);
					}
				}

				// If sound is more than 3000 ms ahead, video is padded up to the sound position
				// with the last bitmap.
				if (_avSpendedTime + MinDiff < _boundSpendedTime)
				{
					while (_avSpendedTime < _boundSpendedTime)
					{
						_avSpendedTime += _frameInterval;
						_aviVideoStream.AddFrame(_lastVideoBitmap);
					}
				}
				_avSpendedTime += _frameInterval;
				_aviVideoStream.AddFrame(bitmap);
			}
			else
			{
				_avSpendedTime += _frameInterval;
				_aviVideoStream.AddFrame(bitmap);
			}

			videoFramesSaved = PreviousVideoFramesSaved + 1;
			_lastVideoFrame = frame.FrameWrapper;
			// The previous bitmap is disposed only after it is replaced, because it is the one
			// repeated as filler.
			if (_lastVideoBitmap != null)
			{
				_lastVideoBitmap.Dispose();
			}
			_lastVideoBitmap = bitmap;

			return SaveFrameStatus.Success;
		}
	}

	protected override SaveFrameStatus ExportSoundFrame(FrameRef frame)
	{
		using (var soundFrame = _syncDecoder.DecodeSoundFrame(frame))
		{
			if (soundFrame == null)
			{
				_failedSoundFrames++;

				if (_failedSoundFrames > _frameDecodingErrorLimit)
				{
					throw new GardalorException("Не могу произвести конвертацию, т.к. не могу продекодировать более 350 подряд идущих звуковых кадров.");
				}

				return SaveFrameStatus.Error;
			}

			_failedSoundFrames = 0;

			// The first sound frame fixes the sound format and creates the stream. Later frames
			// rebuild the fill fragment only when their duration changes.
			if (_firstSoundFrame)
			{
				_firstSoundFrame = false;
				FillSoundFrame(soundFrame);
			}
			else
			{
				PrepareSoundWave(soundFrame);
			}

			// The first sound frame has no previous timestamp, so it is appended without drift
			// correction.
			if (_lastSoundFrame != null)
			{
				CheckAndCorrectSoundVideoDiff(frame);
				_boundSpendedTime += _soundFrameTimespan;
				_aviSoundStream.AddFrame(soundFrame);
			}
			else
			{
				_boundSpendedTime += _soundFrameTimespan;
				_aviSoundStream.AddFrame(soundFrame);
			}

			_lastSoundFrame = frame.FrameWrapper;

			return SaveFrameStatus.Success;
		}
	}

	/// <summary>
	/// Mirrors the video gap logic for sound. It must run before the current frame advances
	/// _boundSpendedTime, so padding targets the position the frame will follow.
	/// </summary>
	private void CheckAndCorrectSoundVideoDiff(FrameRef frame)
	{
		var delta = (frame.FrameWrapper.TimeStamp - _lastSoundFrame.TimeStamp).TotalMilliseconds;
		if (delta > _timeSpanPauseDifference.TotalMilliseconds)
		{
			// If video already flagged this pause, both streams are padded now; otherwise the flag
			// is set so the video side pads.
			if (_waitMotionSoundFrames)
			{
				WriteFramesUpToDiff();
			}
			else
			{
				_waitMotionVideoFrames = true;
			}

			_soundLastFrameTimespan += _soundFrameTimespan;
		}
		else
		{
			_waitMotionSoundFrames = false;
			_soundLastFrameTimespan += delta;
		}

		// Смержили аудио без опорных точек больше полутора секунд.
		if (_soundLastFrameTimespan > _boundSpendedTime + MinDiff / 2)
		{
			while (_soundLastFrameTimespan > _boundSpendedTime)
			{ // Доливаем звуком, чтобы не резать картинку
				_boundSpendedTime += _fillFrameInterval;
				_aviSoundStream.AddFrame(_fillFrame);
			}
		}

		if (_boundSpendedTime + MinDiff < _avSpendedTime)
		{
			while (_boundSpendedTime < _avSpendedTime)
			{ // Доливаем звуком, чтобы не резать картинку
				_boundSpendedTime += _fillFrameInterval;
				_aviSoundStream.AddFrame(_fillFrame);
			}
		}
	}

	private void PrepareSoundWave(IAudioStream soundFrame)
	{
		// Uses a tolerance of 0.01 ms, so the fill fragment is rebuilt only on a real duration
		// change.
		if (Math.Abs(soundFrame.GetDuration() - _soundFrameTimespan) > 0.01)
		{
			_soundFrameTimespan = soundFrame.GetDuration();
			_fillFrame = _soundFrameConverter.ScaleFragment(soundFrame, _soundFrameTimespan);
			_fillFrameInterval = _fillFrame.GetDuration();
			// A non-positive fill duration is replaced by 120 ms, so the padding loops advance and
			// terminate.
			if (_fillFrameInterval <= 0)
			{
				_fillFrameInterval = 120;
			}
		}
	}

	private void FillSoundFrame(IAudioStream soundFrame)
	{
		_soundFrameTimespan = soundFrame.GetDuration();
		// Runs once, on the first sound frame, and also opens the sound stream.
		_fillFrame = _soundFrameConverter.ScaleFragment(soundFrame, _soundFrameTimespan);
		_fillFrameInterval = _fillFrame.GetDuration();
		if (_fillFrameInterval <= 0)
		{
			_fillFrameInterval = 120;
		}

		// Sample rate, channel count and bits per sample go to the matching format members, and
		// the stream is opened from these values.
		_aviSoundFormat.samplesRate = soundFrame.SampleRate;
		_aviSoundFormat.channels = soundFrame.Channels;
		_aviSoundFormat.bitsPerSample = soundFrame.BitsPerSample;
		_soundCodec = new SoundStreamInfo(archiveExportParameters.AviSoundCodecBase, _aviSoundFormat);
		_aviSoundStream = _aviWriter.AddSoundStream(_soundCodec.Codec, _soundCodec.Format);
	}

	protected override void SplitFileIfTooLarge()
	{
		// Runs before each frame, so the frame that crosses the limit stays in the old file and
		// the next one starts a new slice.
		if (_aviWriter != null && _aviWriter.GetCurrentSize() > _aviLimit)
		{
			SliceAviFile();
		}
	}

	protected override void ReleaseResources(bool disposing)
	{
		// Disposes the decoder and converter passed to the constructor and closes the writer,
		// whatever the value of disposing.
		base.ReleaseResources(disposing);

		// Освобождаем managed-ресурсы.
		_soundFrameConverter.Dispose();
		_syncDecoder.Dispose();

		FinishAviWriter();

		if (_lastVideoBitmap != null)
		{
			_lastVideoBitmap.Dispose();
		}
	}

	private void FinishAviWriter()
	{
		if (_aviWriter != null)
		{
			try
			{
				// Close errors are logged and swallowed. Nulling the writer makes repeated calls
				// do nothing and makes SplitFileIfTooLarge skip the check.
				_aviWriter.Close();
			}
			catch (Exception e)
			{
				Logger.Error(e, "dgfukdfbd,fldlfd");
			}
			_aviWriter = null;
		}
	}

	private void SliceAviFile()
	{
		// Нарезка файлов.
		FinishAviWriter();
		_avSliceCounter++;
		var avi = archiveExportParameters.OutputPaths.First();
		// Drops the last four characters of the first output path and appends the slice number, so
		// "out.avi" becomes "out_1.avi", then "out_2.avi".
		_aviWriter = new AviWriter(avi.Substring(0, avi.Length - 4) + String.Format("_{0}.avi", _avSliceCounter));

		// Streams are re-added only for formats already known; a stream whose first frame has not
		// arrived is created later.
		if (_videoCodec != null)
		{
			_aviVideoStream = _aviWriter.AddVideoStream(_videoCodec.Codec, _videoCodec.Fps, _videoCodec.Format);
		}

		if (_soundCodec != null)
		{
			_aviSoundStream = _aviWriter.AddSoundStream(_soundCodec.Codec, _soundCodec.Format);
		}
	}

	/// <summary>
	/// Called once both streams have seen the same pause. It pads video to its source time, pads
	/// sound to its source time when more than 500 ms behind, pads video up to sound, and finally
	/// pads sound up to video.
	/// </summary>
	private void WriteFramesUpToDiff()
	{
		// Заполняем все паузы в видео, которые длиннее одного кадра.
		while (_avLastFrameTimespan > _avSpendedTime)
		{
			_avSpendedTime += _frameInterval;
			_aviVideoStream.AddFrame(_lastVideoBitmap);
		}

		if (_soundLastFrameTimespan > _boundSpendedTime + 500)
		{
			while (_soundLastFrameTimespan > _boundSpendedTime)
			{
				_boundSpendedTime += _fillFrameInterval;
				_aviSoundStream.AddFrame(_fillFrame);
			}
		}

		while (_avSpendedTime < _boundSpendedTime)
		{
			_avSpendedTime += _frameInterval;
			_aviVideoStream.AddFrame(_lastVideoBitmap);
		}

		// На всякий случай, даже если звука нет. 
		// Заполняем все паузы звуком до кадра на котором остановились.
		if (_boundSpendedTime > 0 && _boundSpendedTime + 500 < _avSpendedTime)
		{
			// The zero check skips padding while no sound has been written yet.
			while (_boundSpendedTime > 0 && _boundSpendedTime < _avSpendedTime)
			{
				_boundSpendedTime += _fillFrameInterval;
				_aviSoundStream.AddFrame(_fillFrame);
			}
		}
	}

	private void CreateWrite(AviExportSettings archiveExportParameters)
	{
		try
		{
			// Opens the writer on the first output path. OutOfMemoryException is rethrown
			// unchanged; other failures are logged and wrapped in AviException.
			_aviWriter = new AviWriter(archiveExportParameters.OutputPaths.First());
		}
		catch (OutOfMemoryException)
		{
			throw;
		}
		catch (Exception e)
		{
			Logger.Error(e, "Error creating avi file writer");
			throw new AviException("Error creating avi file writer", e);
		}
	}

    /// <summary>
    /// Pause threshold shared by the video and sound gap checks.
    /// </summary>
    static TimeSpan _timeSpanPauseDifference = TimeSpan.FromSeconds(3);
}

internal class AviException : GardalorException
{
    public AviException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
