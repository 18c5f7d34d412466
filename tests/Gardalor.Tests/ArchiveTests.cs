using System;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Cryptography;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Gardalor.Tests
{
	public class ArchiveTests
	{
		[Fact]
		public void ExportHeaderWithChannelsReadsBackAsWritten()
		{
			var header = new ExportHeader { Encryption = EncryptionMode.Aes128, TimeZoneOffset = TimeSpan.FromHours(3), lastChangeTime = 77 };
			var gate = new ArchivedChannel
			{
				ChannelId = Guid.NewGuid(),
				ChannelName = "Gate",
				FirstArchivePos = new ArchivePos(Guid.NewGuid(), 1024),
				FirstArchiveTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
				LastVideoFrameId = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 9 },
				ArchiveRotationMode = RotationModes.Rotate180,
				Speed = 2f,
				Volume = 200,
			};
			header.Channels.Add(gate);
			header.Channels.Add(new ArchivedChannel { ChannelId = Guid.NewGuid() });
			var bytes = header.ToBytes();

			var read = new ExportHeader();
			Assert.True(read.TryParseBytes(bytes, 0));
			Assert.Equal(header.ExportId, read.ExportId);
			Assert.Equal(EncryptionMode.Aes128, read.Encryption);
			Assert.Equal(TimeSpan.FromHours(3), read.TimeZoneOffset);
			Assert.Equal(77, read.lastChangeTime);
			Assert.Equal(2, read.Channels.Count);
			var first = read.Channels[0];
			Assert.Equal("Gate", first.ChannelName);
			Assert.Equal(gate.FirstArchivePos, first.FirstArchivePos);
			Assert.Equal(gate.FirstArchiveTime, first.FirstArchiveTime);
			Assert.Equal(gate.LastVideoFrameId, first.LastVideoFrameId);
			Assert.Equal(RotationModes.Rotate180, first.ArchiveRotationMode);
			Assert.Equal(2f, first.Speed);
			Assert.Equal(200, first.Volume);
			Assert.Null(first.LastArchivePos);
			Assert.Equal(string.Empty, read.Channels[1].ChannelName);
		}

		[Fact]
		public void ExportKeepsTheFirstAndLastPositionsOfEachChannelAndTheBufferSizeCanBeReadBack()
		{
			var header = new ExportHeader { BufferSize = 4096 };
			var channel = Guid.NewGuid();
			var first = new ArchivePos(Guid.NewGuid(), 10);
			var last = new ArchivePos(first.FileId, 900);
			var sound = new ArchivePos(first.FileId, 500);
			var lastFrame = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 3 };
			header.UpdateSavedPos(channel, true, RotationModes.None, new DateTime(2026, 1, 1), first, new FrameId(), "Gate", null);
			header.UpdateSavedPos(channel, false, RotationModes.None, new DateTime(2026, 1, 2), sound, new FrameId(), "Gate", null);
			header.UpdateSavedPos(channel, true, RotationModes.Rotate90, new DateTime(2026, 1, 3), last, lastFrame, "Gate 2", null);

			var record = Assert.Single(header.Channels);
			Assert.Equal(first, record.FirstArchivePos);
			Assert.Equal(new DateTime(2026, 1, 3), record.LastArchiveTime);
			Assert.Equal("Gate 2", record.ChannelName);
			Assert.Equal(last, header.GetLastArchivePos(channel, true));
			Assert.Equal(sound, header.GetLastArchivePos(channel, false));
			Assert.Equal(lastFrame, header.GetLastFrameId(channel, true));
			Assert.Null(header.GetLastArchivePos(Guid.NewGuid(), true));

			using (var file = new MemoryStream())
			{
				var bytes = header.ToBytes();
				file.Write(bytes, 0, bytes.Length);
				file.Position = 3;
				Assert.Equal(4096, ExportHeaderExtensions.ReadHeaderLength(file));
				Assert.Equal(3, file.Position);
				Assert.Equal(-1, ExportHeaderExtensions.ReadHeaderLength(new MemoryStream(new byte[8])));
			}
		}

		[Fact]
		public void ExportHeaderIsFoundAfterLeadingBytesAndBrokenHeadersAreRefused()
		{
			var bytes = new ExportHeader().ToBytes();
			var shifted = new byte[bytes.Length + 5];
			Buffer.BlockCopy(bytes, 0, shifted, 5, bytes.Length);
			Assert.True(new ExportHeader().TryParseBytes(shifted, 5));

			Assert.False(new ExportHeader().TryParseBytes(new byte[200], 0));
			Assert.False(new ExportHeader().TryParseBytes(bytes, bytes.Length - 10));
			var noChannelHeading = new ExportHeader();
			noChannelHeading.Channels.Add(new ArchivedChannel());
			var broken = noChannelHeading.ToBytes();
			broken[bytes.Length] = (byte)'x';
			Assert.False(new ExportHeader().TryParseBytes(broken, 0));
		}

		[Fact]
		public void ChannelRecordWithAnotherVersionByteFallsBackToNoRotation()
		{
			var channel = new ArchivedChannel { ArchiveRotationMode = RotationModes.Rotate90 };
			var bytes = channel.ToByteArray();
			var versionAt = 2 + 4 + 16 + 24 + 8 + 24 + 8 + 24 + 24 + 8 + 24 + 8 + 24;
			Assert.Equal(113, bytes[versionAt]);
			bytes[versionAt] = 112;
			var read = new ArchivedChannel();
			Assert.True(read.FromByteArray(bytes, 0));
			Assert.Equal(RotationModes.None, read.ArchiveRotationMode);
		}

		[Fact]
		public void ExportEncryptionIsAesKeyedByExportIdAndPasswordAndNoneLeavesDataAsIs()
		{
			var exportId = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
			var factory = new EncryptorFactory();
			var data = System.Text.Encoding.UTF8.GetBytes("frame bytes of the export");
			var cipher = factory.CreateEncryptor(EncryptionMode.Aes128, exportId, "pass");

			var encrypted = cipher.Encrypt(data);
			Assert.NotEqual(data, encrypted);
			Assert.Equal(0, encrypted.Length % 16);
			Assert.Equal(data, factory.CreateEncryptor(EncryptionMode.Aes128, exportId, "pass").Decrypt(encrypted));
			var slice = cipher.Encrypt(new ReusableReferencedBytes(new ReusableArray<byte>(new byte[] { 9, 9, 1, 2, 3 }, 2, 3)));
			Assert.Equal(new byte[] { 1, 2, 3 }, cipher.Decrypt(slice.ToByteArray()));
			Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => factory.CreateEncryptor(EncryptionMode.Aes128, exportId, "other").Decrypt(encrypted));

			Assert.Same(data, factory.CreateEncryptor(EncryptionMode.None, exportId, null).Encrypt(data));
			Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateEncryptor((EncryptionMode)7, exportId, "pass"));
		}

		[Fact]
		public void SearchResultLinksTravelWithTheirFrameAddressAndObjectPlace()
		{
			var time = new DateTime(2026, 3, 4, 10, 0, 0, DateTimeKind.Utc);
			var part = new FramePartLink(Guid.NewGuid(), Guid.NewGuid(), time, new byte[] { 1, 2, 3 }, new System.Drawing.RectangleF(0.25f, 0.5f, 0.1f, 0.2f)) { index = new byte[] { 7 } };
			var read = (FramePartLink)RawFrameSerializer.Deserialize(RawFrameSerializer.SerializeFramePartLink(part));
			Assert.Equal(part.id, read.id);
			Assert.Equal(part.srcid, read.srcid);
			Assert.Equal(time, read.timestmp);
			Assert.Equal(new byte[] { 1, 2, 3 }, read.physicLink);
			Assert.Equal(part.PositionF, read.PositionF);
			Assert.Equal(new byte[] { 7 }, read.index);

			var link = (FrameLink)RawFrameSerializer.Deserialize(RawFrameSerializer.SerializeFrameLink(new FrameLink(part.srcid, time, null)));
			Assert.IsNotType<FramePartLink>(link);
			Assert.Null(link.physicLink);
		}

		[Fact]
		public void RecordedFrameHeaderReadsBackFromItsPlaceInTheFile()
		{
			var header = new ArchiveHeader
			{
				PrimaryPos = new ArchivePos(Guid.NewGuid(), 4096),
				ReferenceIndex = 5,
				frameId = new FrameId { SeqId = Guid.NewGuid(), NumInSeq = 77 },
				ContentGuid = Guid.NewGuid(),
				Timestamp = new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc),
				FrameType = FrameTypes.Picture,
				EncodingFormat = FrameEncodingFormats.H264_I,
				Flags = 3,
			};
			var file = new byte[10 + ArchiveHeader.HeaderSize];
			Buffer.BlockCopy(header.ToReusableBytes().Data, 0, file, 10, ArchiveHeader.HeaderSize);

			var read = new ArchiveHeader();
			Assert.True(read.ReadFrom(file, 10));
			Assert.Equal(header.PrimaryPos, read.PrimaryPos);
			Assert.Null(read.SecondaryPos);
			Assert.Equal(header.frameId, read.frameId);
			Assert.Equal(header.ContentGuid, read.ContentGuid);
			Assert.Equal(header.Timestamp, read.Timestamp);
			Assert.Equal(FrameEncodingFormats.H264_I, read.EncodingFormat);
			Assert.Equal(3, read.Flags);
			Assert.False(new ArchiveHeader().ReadFrom(file, 20));
		}

		[Fact]
		public void ArchivePositionNeedsTwentyFourBytesFromItsOffset()
		{
			var pos = new ArchivePos(Guid.NewGuid(), long.MaxValue - 1);
			var bytes = new byte[30];
			Buffer.BlockCopy(pos.ToByteArray(), 0, bytes, 6, 24);
			Assert.Equal(pos, new ArchivePos(bytes, 6));
			Assert.Throws<ArgumentException>(() => new ArchivePos(bytes, 7));
			Assert.Throws<ArgumentException>(() => new ArchivePos(new byte[23]));
		}

		static ArchiveDateTimeInterval Interval(Guid channel, int fromDay, int toDay)
		{
			return new ArchiveDateTimeInterval { ChannelId = channel, StartArchiveDateTime = new DateTime(2026, 3, fromDay, 8, 0, 0), EndArchiveDateTime = new DateTime(2026, 3, toDay, 20, 0, 0) };
		}

		[Fact]
		public void ArchiveDaysJoinAcrossNextDayAndSplitAtLongerGapsPerChannel()
		{
			var gate = Guid.NewGuid();
			var yard = Guid.NewGuid();
			var merger = new SequenceArchiveMerger();
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 1, 2), Interval(gate, 3, 4), Interval(gate, 7, 8), Interval(yard, 5, 12) });

			var gateDays = merger.AllDays.Where(d => d.ChannelId == gate).ToList();
			Assert.Equal(2, gateDays.Count);
			Assert.Equal(new DateTime(2026, 3, 4, 20, 0, 0), gateDays[0].EndDateTime);
			Assert.Equal(new DateTime(2026, 3, 1, 8, 0, 0), merger.EarliestDay.StartDateTime);
			Assert.Equal(yard, merger.LatestDay.ChannelId);

			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 4, 7) });
			var joined = Assert.Single(merger.AllDays, d => d.ChannelId == gate);
			Assert.Equal(new DateTime(2026, 3, 1, 8, 0, 0), joined.StartDateTime);
			Assert.Equal(new DateTime(2026, 3, 8, 20, 0, 0), joined.EndDateTime);
		}

		[Fact]
		public void AddingDaysInsideAKnownRangeKeepsTheWholeRange()
		{
			var gate = Guid.NewGuid();
			var merger = new SequenceArchiveMerger();
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 1, 10) });
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 3, 5) });
			var days = Assert.Single(merger.AllDays);
			Assert.Equal(new DateTime(2026, 3, 10, 20, 0, 0), days.EndDateTime);
		}

		[Fact]
		public void TwoIntervalsOfOneCallThatReachTheSameKnownRangeKeepTheLaterEnd()
		{
			var gate = Guid.NewGuid();
			var merger = new SequenceArchiveMerger();
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 1, 10) });
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 5, 6), Interval(gate, 8, 20) });
			Assert.Equal(new DateTime(2026, 3, 20, 20, 0, 0), Assert.Single(merger.AllDays).EndDateTime);
		}

		[Fact]
		public void AnIntervalInsideTheLastRangeOfTheSameCallKeepsItsEnd()
		{
			var gate = Guid.NewGuid();
			var merger = new SequenceArchiveMerger();
			merger.AddIntervals(new System.Collections.Generic.List<ArchiveDateTimeInterval> { Interval(gate, 1, 10), Interval(gate, 3, 5) });
			Assert.Equal(new DateTime(2026, 3, 10, 20, 0, 0), Assert.Single(merger.AllDays).EndDateTime);
		}

		[Fact]
		public void NextAndPreviousIntervalAreTakenFromTheAskedIntervalOfTheDevice()
		{
			var channel = Guid.NewGuid();
			var device = Guid.NewGuid();
			var intervals = new System.Collections.Generic.List<ArchiveInterval>();
			for (var hour = 1; hour <= 3; hour++)
				intervals.Add(new ArchiveInterval(channel, new DateTime(2026, 3, 1, hour, 0, 0), new DateTime(2026, 3, 1, hour, 30, 0), device));
			var collection = new ArchiveIntervalCollection(intervals);

			Assert.Same(intervals[2], collection.Add(new ArchiveInterval(channel, intervals[1].StartTimeUtc, intervals[1].EndTimeUtc, device)));
			Assert.Same(intervals[1], collection.Remove(intervals[2]));
		}

		[Fact]
		public void ArchiveConfigIsSavedAsXmlAndLoadedForAnotherFile()
		{
			var dir = Path.Combine(Path.GetTempPath(), "gardalor-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				var file = Path.Combine(dir, "archive.xml");
				var config = new ArchiveConfig(file, Guid.NewGuid()) { ArchiveFileSizeInMb = 64, NewArchiveStartTime = new DateTime(2026, 5, 1) };
				config.PostgreSqlConfig.Port = 5433;
				Assert.True(config.Serialize());

				var loaded = ArchiveConfig.Deserialize(Path.Combine(dir, "copy.xml"), file);
				Assert.Equal(config.ArchiveId, loaded.ArchiveId);
				Assert.Equal(64, loaded.ArchiveFileSizeInMb);
				Assert.Equal(5433, loaded.PostgreSqlConfig.Port);
				Assert.Equal(config.NewArchiveStartTime, loaded.NewArchiveStartTime);
				Assert.True(loaded.Serialize());
				Assert.True(File.Exists(Path.Combine(dir, "copy.xml")));
				Assert.Null(ArchiveConfig.Deserialize(file, Path.Combine(dir, "missing.xml")));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
