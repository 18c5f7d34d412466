using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using VirtualCamera;
using Xunit;

namespace Gardalor.Tests
{
	/// <summary>
	/// A live channel of the program's container, as its CameraChannelsLifecycle creates one for a
	/// config's channel of the virtual camera (no licence starts any at start), serving its frames,
	/// their pictures and its commands.
	/// </summary>
	[Collection("The program")]
	public class LiveChannelTests
	{
		private readonly ProgramFixture _program;

		public LiveChannelTests(ProgramFixture program)
		{
			_program = program;
		}

		private RealTimeCameraChannel NewChannel()
		{
			var lifecycle = _program.Services.GetServices<IServerLifecycle>().OfType<CameraChannelsLifecycle>().Single();
			return lifecycle.CreateChannel(new SecChannel { Id = Guid.NewGuid(), Name = "Virtual", DevTypeId = VirtualCameraDevType.TypeId });
		}

		private static FrameRef FirstFrame(RealTimeCameraChannel channel)
		{
			var queue = new DataQueue<FrameRef>(10);
			var subscription = Guid.NewGuid();
			channel.AttachFrameQueue(ChannelStreamTypes.MainStream, subscription, queue);
			channel.StartReceivingFrames(ChannelStreamTypes.MainStream);
			try
			{
				return queue.Dequeue(5000);
			}
			finally
			{
				channel.DetachFrameQueue(ChannelStreamTypes.MainStream, subscription);
				channel.StopReceivingFrames(ChannelStreamTypes.MainStream);
			}
		}

		[Fact]
		public void TheCamerasJpegFrameDecodesToThePictureItDrew()
		{
			var frame = FirstFrame(NewChannel());
			var factory = _program.Services.GetService<IFrameFactory>();

			Assert.True(StreamStatisticUpdaterHelper.TryGetStreamSize(factory, frame, out var size));
			Assert.Equal(new[] { VirtualCameraService.Width, VirtualCameraService.Height }, new[] { size.Width, size.Height });
			using (var decoder = factory.CreateFrameBuffer())
			using (var picture = decoder.DecodeVideoFrame(frame))
			{
				Assert.Equal(VirtualCameraService.Width, picture.Width);
				Assert.Equal(frame.FrameWrapper.Id, picture.Id);
				// The camera clears to DarkSlateBlue (R 72, G 61, B 139) and writes white text from the top left.
				var pixels = picture.GetPixelData();
				var corner = ((VirtualCameraService.Height - 5) * VirtualCameraService.Width + VirtualCameraService.Width - 5) * 3;
				Assert.InRange(pixels[corner], 129, 149);
				Assert.InRange(pixels[corner + 1], 51, 71);
				Assert.InRange(pixels[corner + 2], 62, 82);
			}
			using (var decoder = factory.CreateFrameBuffer())
				Assert.Null(decoder.DecodeVideoFrame(new FrameRef(factory.CreateRawFrame(FrameTypes.Picture, FrameEncodingFormats.MJPEG,
					new ReusableArray<byte>(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 })), Guid.Empty)));
		}

		/// <summary>
		/// An H.265 key frame's SPS with three sub-layers, each upper one giving its level and no profile
		/// (sub_layer_profile_present_flag 0, sub_layer_level_present_flag 1), then 1920x1080 and 64-sample blocks.
		/// </summary>
		[Fact]
		public void AnHevcKeyFramesSizeComesFromItsSpsPastTheSubLayersLevels()
		{
			var frame = _program.Services.GetService<IFrameFactory>().CreateRawFrame(FrameTypes.Picture, FrameEncodingFormats.HevcI, new ReusableArray<byte>(new byte[1]));
			((RawHevcIFrame)frame.Frame).SpecInitData = new byte[] { 0x00, 0x00, 0x00, 0x01, 0x42, 0x01, 0x05, 0x01, 0x60, 0x00, 0x00, 0x03,
				0x00, 0x90, 0x00, 0x00, 0x03, 0x00, 0x00, 0x03, 0x00, 0x5D, 0x50, 0x00, 0x5A, 0x5D, 0xA0, 0x03, 0xC0, 0x80, 0x10, 0xE5, 0x94, 0x5E, 0x48 };

			Assert.True(StreamStatisticUpdaterHelper.TryGetStreamSize(_program.Services.GetService<IFrameFactory>(), new FrameRef(frame, Guid.Empty), out var size));
			Assert.Equal(new[] { 1920, 1080 }, new[] { size.Width, size.Height });
		}

		[Fact]
		public void ALiveSubscriberGetsTheChannelsFramesChainedAsTheClientReadsThem()
		{
			var channel = NewChannel();
			var request = new ProxyRequest(new ServerUrls(_program.Url), channel.ChannelId, ProgramFixture.Operator, true, StreamTypes.Main, Guid.NewGuid());
			var reply = new MemoryStream();
			var running = Stopwatch.StartNew();
			var context = new StreamRequestContext(_program.Client, reply, new RawFrameSplitter(), new IdentityPayloadCodec(),
				() => running.ElapsedMilliseconds > 2000, NetworkType.Http) { User = _program.SignIn(request.AuthInfo).User };
			var processor = new RequestHandlerFactory(_program.Services.GetService<global::IClientSession>()).ProcessRequest<IServerRequestInfo>(request, context);
			Assert.IsType<LiveProxyRequestProcessor>(processor);
			processor.Logger3 = LogHost.GetLogger2("NetworkServer");
			processor.ProcessRequest(request);
			processor.Dispose();
			channel.StopReceivingFrames(ChannelStreamTypes.MainStream);

			var frames = new List<RawFrameWrapper>();
			using (var reader = new FramePayloadReader(new MemoryStream(reply.ToArray()), new RawFrameSplitter(), new IdentityPayloadCodec()))
				for (var frame = reader.ReadPayload() as RawFrameWrapper; frame != null; frame = reader.ReadPayload() as RawFrameWrapper)
					frames.Add(frame);
			Assert.True(frames.Count >= 3, frames.Count + " frames in 2 s");
			Assert.All(frames, frame => Assert.Equal(FrameEncodingFormats.MJPEG, frame.EncodingFormat));
			Assert.Equal(Enumerable.Range(0, frames.Count).Select(i => frames[0].Id.NumInSeq + i), frames.Select(frame => frame.Id.NumInSeq));
			using (var decoder = _program.Services.GetService<IFrameFactory>().CreateFrameBuffer())
				Assert.Equal(VirtualCameraService.Height, decoder.DecodeVideoFrame(new FrameRef(frames.Last(), channel.ChannelId)).Height);
		}

		[Fact]
		public void ChannelCommandsReachTheChannelsDeviceAndItsEventsBehindTheLicence()
		{
			var channel = NewChannel();
			var camera = (VirtualCameraService)channel.CameraService;
			var command = new ChannelCommandRequest(new ServerUrls(_program.Url), channel.ChannelId, new SetDigitalOutputCommand(2, 1), ProgramFixture.Operator);
			Assert.Throws<ServerLicenseException>(() => new HttpServerConnection(command, null));
			_program.Exchange(command).Dispose();
			var waited = Stopwatch.StartNew();
			while (camera.Outputs[1] != 1 && waited.ElapsedMilliseconds < 5000)
				System.Threading.Thread.Sleep(20);
			Assert.Equal(new[] { 0, 1, 0, 0 }, camera.Outputs);

			var events = new DataQueue<CoreEvent>(10);
			channel.AttachEventQueue(Guid.NewGuid(), events);
			_program.Exchange(new MultipleCommandsRequest(new ServerUrls(_program.Url),
				new[] { new GenerateEventCommand(channel.ChannelId, new SwitchToMulticastEvent()) }, ProgramFixture.Operator)).Dispose();
			var generated = events.Dequeue(5000);
			Assert.Equal(channel.ChannelId, generated.ChannelId);
			Assert.IsType<SwitchToMulticastEvent>(generated.RawEvent);
		}

		/// <summary>The packer takes its blocks from the buffer pool of the program's core services.</summary>
		[Fact]
		public void UdpPacketsComingInAnyOrderGiveBackTheFramesChunks()
		{
			var bytes = new byte[5000];
			new Random(7).NextBytes(bytes);
			var chunks = new FrameSerializer().Serialize(RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame { UndecodedRefData = new ReusableReferencedBytes(new ReusableArray<byte>(bytes)) }));
			var packer = new UdpFramePacker(BytesMemoryManager.Create(), 1000);
			var packets = packer.BuildPackets(chunks);
			Assert.Equal(7, packets.Count);
			packets.Reverse();

			var rebuilt = packer.ReassemblePackets(packets.ToArray());
			var receiver = new FrameSerializer();
			Assert.Equal(1, receiver.Deserialize(rebuilt[0]));
			Assert.Equal(bytes, ((RawFrameWrapper)receiver.ComposeFrame(new List<ReusableArray<byte>> { rebuilt[1] })).UndecodedRefData.ToByteArray());
		}
	}
}
