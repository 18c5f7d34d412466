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
	private object _currentObject;

	private readonly BinaryFormatter _formatter = new BinaryFormatter();

	public override List<ReusableArray<byte>> Split(object a)
	{
		List<ReusableArray<byte>> list = new List<ReusableArray<byte>>();
		try
		{
			FrameRef frameRef = a as FrameRef;
			if (frameRef != null)
			{
				a = frameRef.FrameWrapper;
			}
			RawFrameWrapper rawFrameWrapper = a as RawFrameWrapper;
			if (rawFrameWrapper != null)
			{
				list.Add(RawFrameSerializer.Serialize(rawFrameWrapper));
			}
			else
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					_formatter.Serialize(memoryStream, a);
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
		RawFrameWrapper rawFrameWrapper2 = a as RawFrameWrapper;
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

	public override int GetPieceCount(ReusableArray<byte> a)
	{
		if (RawFrameSerializer.HasValidHeader(a))
		{
			_currentObject = RawFrameSerializer.Deserialize(a);
		}
		else
		{
			using (MemoryStream serializationStream = new MemoryStream(a.Data, a.Offset, a.Length))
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
		return 0;
	}

	public override object Assemble(List<ReusableArray<byte>> a)
	{
		RawFrameWrapper rawFrameWrapper = _currentObject as RawFrameWrapper;
		if (rawFrameWrapper != null)
		{
			rawFrameWrapper.UndecodedRefData = new ReusableReferencedBytes(a[0]);
		}
		else if (_currentObject is LargePayloadWrapper)
		{
			byte[] array = new byte[a.Sum((ReusableArray<byte> x) => x.Length)];
			int num = 0;
			foreach (ReusableArray<byte> item in a)
			{
				Buffer.BlockCopy(item.Data, item.Offset, array, num, item.Length);
				num += item.Length;
			}
			return AppHelpers.DeserializeFromBytes(array);
		}
		return _currentObject;
	}
}
