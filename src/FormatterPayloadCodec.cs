/*
 * Turns outgoing payloads into byte pieces and rebuilds incoming payloads from those pieces. Split
 * sends a raw frame as a serializer header piece followed by its undecoded bytes, and sends any
 * other payload as one formatter-serialized piece. On receipt, GetPieceCount decodes the first
 * piece into the shared _currentObject and reports how many more pieces follow. Assemble then
 * completes that same object, so the two calls must alternate for one payload at a time on an
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class FormatterPayloadCodec : FrameSplitter
{
	/// <summary>
	/// Object decoded by the latest GetPieceCount call, which Assemble completes or returns.
	/// </summary>
	private object _currentObject;

	private readonly BinaryFormatter _formatter = new BinaryFormatter { Binder = new PayloadTypeBinder() };

	public override List<ReusableArray<byte>> Split(object payload)
	{
		List<ReusableArray<byte>> list = new List<ReusableArray<byte>>();
		try
		{
			FrameRef frameRef = payload as FrameRef;
			if (frameRef != null)
			{
				payload = frameRef.FrameWrapper;
			}
			RawFrameWrapper rawFrameWrapper = payload as RawFrameWrapper;
			if (rawFrameWrapper != null)
			{
				list.Add(RawFrameSerializer.Serialize(rawFrameWrapper));
			}
			else
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					_formatter.Serialize(memoryStream, payload);
					list.Add(new ReusableArray<byte>(memoryStream.ToArray()));
				}
			}
		}
		catch (ThreadAbortException)
		{
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "");
			throw;
		}
		// Added after the header so the receiver finds the header first and the frame data as the
		// single following piece.
		RawFrameWrapper rawFrameWrapper2 = payload as RawFrameWrapper;
		if (rawFrameWrapper2 != null)
		{
			list.Add(((ReusableReferencedBytes)rawFrameWrapper2.UndecodedRefData).GetReusableArray());
		}
		if (list.Count <= 0)
		{
			return null;
		}
		return list;
	}

	public override int GetPieceCount(ReusableArray<byte> piece)
	{
		if (RawFrameSerializer.HasValidHeader(piece))
		{
			_currentObject = RawFrameSerializer.Deserialize(piece);
		}
		else
		{
			using (MemoryStream serializationStream = new MemoryStream(piece.Data, piece.Offset, piece.Length))
			{
				_currentObject = _formatter.Deserialize(serializationStream);
			}
		}
		if (_currentObject is RawFrameWrapper)
		{
			return 1;
		}
		LargePayloadWrapper largePayloadWrapper = _currentObject as LargePayloadWrapper;
		if (largePayloadWrapper != null)
		{
			return largePayloadWrapper.PiecesCount;
		}
		// Zero means the decoded object is already complete and needs no further pieces.
		return 0;
	}

	public override object Assemble(List<ReusableArray<byte>> pieces)
	{
		RawFrameWrapper rawFrameWrapper = _currentObject as RawFrameWrapper;
		if (rawFrameWrapper != null)
		{
			rawFrameWrapper.UndecodedRefData = new ReusableReferencedBytes(pieces[0]);
		}
		else if (_currentObject is LargePayloadWrapper)
		{
			// Pieces of lengths 3 and 5 give an 8-byte buffer, with the second piece copied at
			// offset 3.
			byte[] bytes = new byte[pieces.Sum((ReusableArray<byte> x) => x.Length)];
			int offset = 0;
			foreach (ReusableArray<byte> item in pieces)
			{
				Buffer.BlockCopy(item.Data, item.Offset, bytes, offset, item.Length);
				offset += item.Length;
			}
			return Gardalor.Util.SerializationHelper.TryDeserialize(bytes, _formatter.Binder);
		}
		return _currentObject;
	}
}
