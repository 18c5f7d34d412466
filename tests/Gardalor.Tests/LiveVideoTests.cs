using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Gardalor.Tests
{
	public class LiveVideoTests
	{
		static RawFrameWrapper Frame(RawVideoFrame raw, byte[] bytes, FrameId? previous = null, int dependencies = 0)
		{
			var frame = RawFrameWrapper.CreateFromRawFrame(raw);
			frame.Id = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 41 };
			frame.TimeStamp = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
			frame.UndecodedRefData = new ReusableReferencedBytes(new ReusableArray<byte>(bytes));
			frame.PrevFrameId = previous;
			frame.DependenciesCount = dependencies;
			return frame;
		}

		[Fact]
		public void CameraFramesReachTheChannelQueueNumberedAndChainedFromTheFirstKeyFrame()
		{
			var cameraId = Guid.NewGuid();
			var receiver = new VideoFrameReceiver();
			var channel = new RealTimeCameraChannel(false) { ChannelId = cameraId, CameraService = new CameraStreamService(cameraId, receiver) };
			var queue = new DataQueue<FrameRef>(10);
			channel.AttachFrameQueue(ChannelStreamTypes.MainStream, Guid.NewGuid(), queue);
			channel.StartReceivingFrames(ChannelStreamTypes.MainStream);
			try
			{
				RawFrame Raw(RawVideoFrame raw)
				{
					raw.UndecodedRefData = new ReusableReferencedBytes(new ReusableArray<byte>(new byte[4]));
					return raw;
				}
				receiver.PushRawFrame(cameraId, Raw(new RawH264PFrame()));
				receiver.PushRawFrame(cameraId, Raw(new RawH264IFrame()));
				receiver.PushRawFrame(cameraId, Raw(new RawH264PFrame()));
				receiver.PushRawFrame(cameraId, Raw(new RawH264PFrame()));

				var key = queue.Dequeue(5000).FrameWrapper;
				var first = queue.Dequeue(5000).FrameWrapper;
				var second = queue.Dequeue(5000).FrameWrapper;
				Assert.IsType<RawH264IFrame>(key.Frame);
				Assert.Null(key.PrevFrameId);
				Assert.Equal(key.Id.NumInSeq + 1, first.Id.NumInSeq);
				Assert.Equal(key.Id, first.PrevFrameId);
				Assert.Equal(first.Id, second.PrevFrameId);
				Assert.Equal(key.Id.SeqId, second.Id.SeqId);
				Assert.Equal(2, second.DependenciesCount);
				Assert.Null(queue.Dequeue(100));
			}
			finally
			{
				channel.StopReceivingFrames(ChannelStreamTypes.MainStream);
			}
		}

		[Fact]
		public void FrameTravelsAsHeaderAndBytesAndComesBackWithItsDependencies()
		{
			var previous = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 40 };
			var frame = Frame(new RawH264PFrame(), new byte[] { 0, 0, 1, 0x41, 7 }, previous, 3);
			frame.IsSourceStreamHasBFrames = true;

			var chunks = new FrameSerializer().Serialize(frame);
			Assert.Equal(2, chunks.Count);

			var receiver = new FrameSerializer();
			Assert.Equal(1, receiver.Deserialize(chunks[0]));
			var copy = (RawFrameWrapper)receiver.ComposeFrame(new List<ReusableArray<byte>> { chunks[1] });

			Assert.IsType<RawH264PFrame>(copy.Frame);
			Assert.Equal(frame.Id, copy.Id);
			Assert.Equal(previous, copy.PrevFrameId);
			Assert.Equal(3, copy.DependenciesCount);
			Assert.True(copy.IsSourceStreamHasBFrames);
			Assert.Equal(frame.TimeStamp, copy.TimeStamp);
			Assert.Equal(new byte[] { 0, 0, 1, 0x41, 7 }, copy.UndecodedRefData.ToByteArray());
		}

		[Fact]
		public void KeyFramesKeepNoDependencyAndMjpegKindsStayApart()
		{
			var key = (RawFrameWrapper)RawFrameSerializer.Deserialize(RawFrameSerializer.Serialize(Frame(new RawH264IFrame(), new byte[1])));
			Assert.IsType<RawH264IFrame>(key.Frame);
			Assert.Null(key.PrevFrameId);
			Assert.False(key.IsSourceStreamHasBFrames);

			Assert.IsType<RawNMJPEGFrame>(((RawFrameWrapper)RawFrameSerializer.Deserialize(RawFrameSerializer.Serialize(Frame(new RawNMJPEGFrame(), new byte[1])))).Frame);
			Assert.IsType<RawMJPEGFrame>(((RawFrameWrapper)RawFrameSerializer.Deserialize(RawFrameSerializer.Serialize(Frame(new RawMJPEGFrame(), new byte[1])))).Frame);
		}

		[Fact]
		public void OldLayoutFrameListingTwoDependenciesTakesTheLastAsPrevious()
		{
			var previous = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 40 };
			var bytes = RawFrameSerializer.Serialize(Frame(new RawH264PFrame(), new byte[1], previous, 2)).Data;
			// An old message has no marker: its two entries are the older dependency, then the previous frame.
			var marker = BitConverter.ToString(RawFrameWrapper.MarkerOfNewFormat.ToByteArray());
			int at = 0;
			while (BitConverter.ToString(bytes, at, 16) != marker)
				at++;
			Guid.NewGuid().ToByteArray().CopyTo(bytes, at);

			var copy = (RawFrameWrapper)RawFrameSerializer.Deserialize(new ReusableArray<byte>(bytes));
			Assert.Equal(previous, copy.PrevFrameId);
			Assert.Equal(2, copy.DependenciesCount);
		}

		[Fact]
		public void MessagesWithoutTheHeaderOrWithAnUnknownTagAreRejected()
		{
			Assert.Null(RawFrameSerializer.Deserialize(new ReusableArray<byte>(new byte[] { 2, 2, 2, 2 })));
			Assert.Null(RawFrameSerializer.Deserialize(new ReusableArray<byte>(new byte[] { 2, 2, 2, 3, 0x32, 0, 0 })));
			Assert.Null(RawFrameSerializer.Deserialize(new ReusableArray<byte>(new byte[] { 2, 2, 2, 2, 0x7F, 0, 0 })));
			var truncated = RawFrameSerializer.Serialize(Frame(new RawH264PFrame(), new byte[1])).Data;
			Assert.Null(RawFrameSerializer.Deserialize(new ReusableArray<byte>(truncated, 0, 12)));
		}

		[Fact]
		public void OldFormatDependencyListGivesItsCountAsTheDependencies()
		{
			var seq = Guid.NewGuid();
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			writer.Write(new byte[] { 2, 2, 2, 2, 0x32, 0 });
			writer.Write(Guid.NewGuid().ToByteArray());
			writer.Write(5L);
			writer.Write(DateTime.UtcNow.ToBinary());
			writer.Write(1);
			writer.Write(seq.ToByteArray());
			writer.Write(4L);

			var frame = (RawFrameWrapper)RawFrameSerializer.Deserialize(new ReusableArray<byte>(stream.ToArray()));
			Assert.Equal(1, frame.DependenciesCount);
			Assert.Equal(new FrameId { SeqId = seq, NumInSeq = 4 }, frame.PrevFrameId);
		}

		[Fact]
		public void BgrPixelsBecomePlanarYuvWithTheBt601WeightsSkippingRowPadding()
		{
			var bgr = new byte[]
			{
				0, 0, 255,   0, 0, 0,     99, 99,
				255, 0, 0,   0, 255, 0,   99, 99,
			};
			var yuv = BgrToYuvConverter.BgrToYuv444(bgr, 2, 2);
			Assert.Equal(new byte[] { 76, 0, 29, 149, 84, 128, 255, 43, 255, 128, 107, 21 }, yuv);
		}

		[Fact]
		public void ObjectsOtherThanFramesTravelAsOneSerializedChunk()
		{
			var chunks = new FrameSerializer().Serialize(AuthInfo.CreateFromStrings("root", "x"));
			Assert.Single(chunks);
			var receiver = new FrameSerializer();
			Assert.Equal(0, receiver.Deserialize(chunks[0]));
			Assert.Equal(AuthInfo.CreateFromStrings("root", "x"), receiver.ComposeFrame(null));
		}
	}
}
