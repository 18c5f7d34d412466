using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using static Gardalor.Util.SerializationHelper;

public class RawFrameSplitter : FrameSplitter
{
	object _constructor;
	public override List<ReusableArray<byte>> Split(object source)
	{
		var serialized = new List<ReusableArray<byte>>();

		try
		{
			if (source is FrameRef fr)
				source = fr.FrameWrapper;

			if (source is RawFrameWrapper)
				serialized.Add(RawFrameSerializer.Serialize((RawFrameWrapper)source));
			else
			{
				using (MemoryStream mem = new MemoryStream())
				{
					BinarySerializer.Serialize(mem, source);
					serialized.Add(new ReusableArray<byte>(mem.ToArray()));
				}
			}
		}
		catch (System.Threading.ThreadAbortException)
		{
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "");
			throw;
		}
		

		if(source is RawFrameWrapper)
			serialized.Add(((ReusableReferencedBytes)((RawFrameWrapper)source).UndecodedRefData).GetReusableArray());

		if (serialized.Count > 0)
			return serialized;
		else
			return null;
	}
	public override int GetPieceCount(ReusableArray<byte> data)
	{
		if (RawFrameSerializer.HasValidHeader(data))
			_constructor = RawFrameSerializer.Deserialize(data);
		else
			using (MemoryStream mem = new MemoryStream(data.Data, data.Offset, data.Length))
				_constructor = BinarySerializer.Deserialize<object>(mem, new PayloadTypeBinder());

		if (_constructor is RawFrameWrapper)
			return 1;

		if (_constructor is LargePayloadWrapper)
			return ((LargePayloadWrapper)_constructor).PiecesCount;

		return 0;
	}
	public override object Assemble(List<ReusableArray<byte>> more)
	{
		if (_constructor is RawFrameWrapper)
			((RawFrameWrapper)_constructor).UndecodedRefData = new ReusableReferencedBytes(more[0]);
		
		else if (_constructor is LargePayloadWrapper)
		{
			var mem = new byte[more.Sum(x => x.Length)];
			int position = 0;

			foreach (var m in more)
			{
				Buffer.BlockCopy(m.Data, m.Offset, mem, position, m.Length);
				position += m.Length;
			}

			return TryDeserialize(mem, new PayloadTypeBinder());
		}

		return _constructor;
	}
}
