/*
 * Exports archive frames into a video file through a writer supplied by the base class. Each video
 * frame is decoded, rotated by the first configured rotation mode, scaled to the decoded size,
 * captioned with channel name and frame time, and encoded as JPEG into _jpegBytes, with a copy
 * kept in _frameBuffer. The writer is opened lazily on the first decoded frame; WriteJpegBytes and
 * WriteFrameBuffer emit those stored bytes, and MoveResultFile closes the writer and moves its
 * output to the destination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class AviExport : ArchiveExportBase
{
	/// <summary>
	/// Copy of the last encoded frame; reallocated only when the JPEG size changes, otherwise
	/// overwritten in place.
	/// </summary>
	private byte[] _frameBuffer;

	private byte[] _jpegBytes;

	public AviExport(SyncDecoder syncDecoder, ISoundFrameProvider soundFrameConverter, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame) : base(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame, ExportType.Avi)
	{
	}

	protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
	{
		using (IDecodedVideoFrame decodedFrame = DecodeVideoFrame(frame))
		{
			// A failed decode or bitmap conversion reports Error without opening the writer or
			// changing the stored bytes.
			if (decodedFrame == null)
			{
				return SaveFrameStatus.Error;
			}
			OnVideoFrameDecoded();
			Bitmap bitmap = decodedFrame.ToBitmap();
			if (bitmap == null)
			{
				return SaveFrameStatus.Error;
			}
			RotateBitmapIfNeed(bitmap, ChannelRegistry.RotationConfigs.First().RotationMode);
			// Opened once, on the first frame that decodes, using that frame's size and its local
			// timestamp as the start time.
			if (_isFirstVideoFrame)
			{
				_isFirstVideoFrame = false;
				_videoWriter.Parameters = _writerParameters;
				_videoWriter.Open(decodedFrame.Width, decodedFrame.Height, _frameRate, FrameFormat.Bmp, CompressionQuality.UltraFast, decodedFrame.Timestamp.ToLocalTime());
			}
			// A 90 or 270 rotation swaps the bitmap's width and height, so this scales it back to
			// the decoded size; the old bitmap is disposed and replaced.
			bitmap = ResizeIfNeed(bitmap, decodedFrame.Width, decodedFrame.Height);
			DrawCaption(bitmap, _channelNames[frame.SrcId], frame.FrameWrapper.TimeStamp.ToLocalTime());
			using (MemoryStream memoryStream = new MemoryStream())
			{
				bitmap.Save(memoryStream, ImageFormat.Jpeg);
				_jpegBytes = memoryStream.ToArray();
			}
			bitmap.Dispose();
			// _frameBuffer is refreshed only after this call, so during it _frameBuffer still
			// holds the previous frame while _jpegBytes holds the current one.
			ProcessVideoFrameInternal(frame);
			if (_frameBuffer == null || _frameBuffer.Length != _jpegBytes.Length)
			{
				_frameBuffer = new byte[_jpegBytes.Length];
			}
			_jpegBytes.CopyTo(_frameBuffer, 0);
			return SaveFrameStatus.Success;
		}
	}

	protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
	{
		return ProcessSoundFrameInternal(frame);
	}

	protected override void MoveResultFile(string destinationPath)
	{
		string resultPath = _videoWriter?.Close();
		// A null or blank path from Close means there is nothing to move.
		if (string.IsNullOrWhiteSpace(resultPath))
		{
			return;
		}
		try
		{
			File.Move(resultPath, destinationPath);
		}
		catch (Exception innerException)
		{
			throw new GardalorException("Ошибка при сохранении результирующего ролика", innerException);
		}
	}

	protected override void WriteFrameBuffer()
	{
		_videoWriter.Write(_frameBuffer, 0, _frameBuffer.Length);
	}

	protected override void WriteJpegBytes()
	{
		_videoWriter.Write(_jpegBytes, 0, _jpegBytes.Length);
	}

	/// <summary>
	/// GDI+ RotateFlip turns clockwise, so Rotate90 uses a 270-degree clockwise turn and Rotate270
	/// a 90-degree one; any failure is only logged.
	/// </summary>
	private static void RotateBitmapIfNeed(Bitmap bitmap, RotationModes rotationMode)
	{
		if (rotationMode == RotationModes.None)
		{
			return;
		}
		try
		{
			switch (rotationMode)
			{
			case RotationModes.Rotate180:
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
				break;
			case RotationModes.Rotate90:
				bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
				break;
			case RotationModes.Rotate270:
				bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
				break;
			}
		}
		catch (Exception exception)
		{
			Logger.LogException(exception, "Error during the bitmap rotation");
		}
	}

	private static Bitmap ResizeIfNeed(Bitmap source, int width, int height)
	{
		if (source.Width != width || height != source.Height)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.DrawImage(source, 0f, 0f, bitmap.Width, bitmap.Height);
			}
			source.Dispose();
			return bitmap;
		}
		return source;
	}

	private static void DrawCaption(Bitmap bitmap, string channelName, DateTime time)
	{
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			try
			{
				string text = $" {channelName}, {time:dd.MM.yyyy HH:mm:ss.fff}";
				// The box width is estimated at 7.5 pixels per character plus 4: a four-character
				// channel name gives a 30-character text, so 30 * 15 / 2 + 4 = 229 pixels wide by
				// 18 high.
				graphics.FillRectangle(Brushes.Black, 0, 0, text.Length * 15 / 2 + 4, 18);
				graphics.DrawString(text, new Font("Lucida Console", 12f, GraphicsUnit.Pixel), Brushes.White, 0f, 4f);
			}
			catch (Exception exception)
			{
				Logger.LogException(exception, "Error during the bitmap text overlay.");
			}
		}
	}

	private static readonly IMcLogger Logger = LogHost.GetLogger2("ArchiveExportMp4");
}
