/*
 * Turns a MultiplexedFrame into byte pieces and back by wrapping the raw splitter. The raw header
 * piece is stored inside the frame as MagicBuffer, the whole frame is serialized into piece 0, and
 * the remaining raw pieces follow unchanged. In the streaming path, GetPieceCount decodes the
 * header into a pending frame that Assemble then completes.
 */
using System;
using System.IO;
using Gardalor.ClientServer;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class MultiplexedFrameSerializer : FrameSplitter
{
	private MultiplexedFrame _pendingFrame;
	private readonly RawFrameSplitter _rawFrameSplitter = new RawFrameSplitter();

	public List<ReusableArray<byte>> Serialize(MultiplexedFrame frame)
	{
		var pieces = new List<ReusableArray<byte>>();

		var rawPieces = _rawFrameSplitter.Split(frame.FrameWrapper);
		// This changes the caller's frame, so the raw header travels inside the serialized object
		// and the piece count matches the raw splitter's.
		frame.MagicBuffer = rawPieces[0].Data;
		using (var stream = new MemoryStream())
		{
			BinarySerializer.Serialize(stream, frame);

			pieces.Add(new ReusableArray<byte>(stream.ToArray()));
		}

		pieces.AddRange(rawPieces.Skip(1));
		return pieces;
	}

	public MultiplexedFrame Deserialize(List<ReusableArray<byte>> pieces)
	{
		MultiplexedFrame frame;
		using (var stream = new MemoryStream(pieces[0].Data, pieces[0].Offset, pieces[0].Length))
		{
			frame = BinarySerializer.Deserialize<MultiplexedFrame>(stream, new PayloadTypeBinder());
		}
		// The return value is unused; the raw header reaches the raw splitter before Assemble, in
		// the same order as the streaming path.
		_rawFrameSplitter.GetPieceCount(new ReusableArray<byte>(frame.MagicBuffer));

		var wrapper = _rawFrameSplitter.Assemble(
			pieces.Skip(1).ToList()) as RawFrameWrapper;
		frame.FrameWrapper = wrapper;
		return frame;
	}

	public override List<ReusableArray<byte>> Split(object frame)
	{
		return Serialize(frame as MultiplexedFrame);
	}

	public override int GetPieceCount(ReusableArray<byte> header)
	{
		using (var stream = new MemoryStream(header.Data, header.Offset, header.Length))
		{
			_pendingFrame = BinarySerializer.Deserialize<MultiplexedFrame>(stream, new PayloadTypeBinder());
		}

		return _rawFrameSplitter.GetPieceCount(new ReusableArray<byte>(_pendingFrame.MagicBuffer));
	}

	public override object Assemble(List<ReusableArray<byte>> pieces)
	{
		if (_pendingFrame == null)
		{
			return null;
		}

		var wrapper = _rawFrameSplitter.Assemble(pieces) as RawFrameWrapper;
		_pendingFrame.FrameWrapper = wrapper;
		return _pendingFrame;
	}
}
