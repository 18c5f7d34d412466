using System;
using System.Linq;
using System.Windows;
using Gardalor.Analysis.ActivityMonitoring;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	public class AnalysisTests
	{
		[Fact]
		public void MotionMapTravelsAsBytesWithItsCellsAndObjects()
		{
			var map = MotionMapUtils.CreateMapFromRects(10, 8, new System.Collections.Generic.List<Rect> { new Rect(0, 0, 0.5, 0.5), new Rect(0.5, 0.5, 0.2, 0.25) }, 1, 1);
			Assert.Equal(2, map.motionObjectMap[5, 6]);
			Assert.Equal(1, map.motionObjectMap[0, 0]);
			Assert.Equal(0, map.motionObjectMap[7, 9]);

			var read = MotionMapUtils.DeserializeMotionMap(MotionMapUtils.SerializeMotionMap(map));
			Assert.Equal(map.motionObjectMap, read.motionObjectMap);
			Assert.Equal(new[] { 20, 4 }, read.motionObjects.Select(o => o.ObjectPixelsCount));
			Assert.Equal(map.motionObjects[1].motionX, read.motionObjects[1].motionX);
			Assert.Null(MotionMapUtils.DeserializeMotionMap(new byte[16]));
		}

		[Fact]
		public void MotionMapRectsAreScaledAboutTheirCentre()
		{
			var rects = new System.Collections.Generic.List<Rect> { new Rect(0.4, 0.4, 0.2, 0.2) };
			var plain = MotionMapUtils.CreateMapFromRects(10, 10, rects, 1, 1);
			var scaled = MotionMapUtils.CreateMapFromRects(10, 10, rects, 2, 2);
			Assert.Equal(4, plain.motionObjects[0].ObjectPixelsCount);
			Assert.True(scaled.motionObjects[0].ObjectPixelsCount > 4);
			Assert.Equal(1, scaled.motionObjectMap[3, 3]);
		}

		[Fact]
		public void MonitoringZoneMeasuresItsAreaAndEnvelopeOnTheFramePixels()
		{
			var zone = new MonitoringZone(new byte[,] { { 0, 0 }, { 0, 1 } }, "door", TimeSpan.FromMinutes(5));
			zone.InitZone(8, 4);
			Assert.Equal(8, zone.ZoneArea);
			Assert.Equal(new Point(0.5, 0.5), zone.ZoneRect.TopLeft);

			var empty = new MonitoringZone(new byte[,] { { 0 } }, "none", TimeSpan.FromMinutes(5));
			empty.InitZone(4, 4);
			Assert.Equal(0, empty.ZoneArea);
			Assert.Equal(new Rect(0, 0, 1, 1), empty.ZoneRect);
		}

		[Fact]
		public void MonitoringZoneInactiveTimeIsKeptBetweenTenSecondsAndEightHours()
		{
			Assert.Equal(TimeSpan.FromHours(8), new MonitoringZone(new byte[,] { { 1 } }, "z", TimeSpan.FromHours(9)).InactiveTime);
			var zone = new MonitoringZone(new byte[,] { { 1 } }, "z", TimeSpan.FromMinutes(5));
			Assert.Equal(TimeSpan.FromMinutes(5), zone.InactiveTime);
			zone.InactiveTime = TimeSpan.FromSeconds(1);
			Assert.Equal(TimeSpan.FromSeconds(10), zone.InactiveTime);
		}

		[Fact]
		public void MotionZoneCoversTheWholeFrameByDefaultAndClampsObjectSizes()
		{
			var zone = new MDZoneDef();
			Assert.Equal(40, zone.MapWidth);
			Assert.Equal(30, zone.MapHeight);
			foreach (var cell in zone.Map)
				Assert.Equal(1, cell);
			zone.MinObjWidth = 2f;
			zone.MinObjHeight = 0f;
			Assert.Equal(1f, zone.MinObjWidth);
			Assert.Equal(0.01f, zone.MinObjHeight);

			var drawn = new MonitoringZone(new byte[,] { { 1, 0, 0 } }, "gate", TimeSpan.FromMinutes(1));
			var fromDrawn = MDZoneDef.CreateFromZoneBase(drawn);
			Assert.Equal("gate", fromDrawn.Name);
			Assert.Equal(drawn.Id, fromDrawn.ZoneId);
			Assert.Equal(3, fromDrawn.MapWidth);
			Assert.Equal(0.04f, fromDrawn.MinObjWidth);
		}

		[Fact]
		public void PluginSettingsAreRefusedForUnknownChannelsAndEmptyForAnalystsNotAttached()
		{
			var config = new CommonConfig("");
			var channel = new SecChannel { Id = Guid.NewGuid() };
			var channels = new ChannelsConfig();
			channels.AddChannel(null, channel);
			config.SetChannelsConfig(channels);
			var reader = new PluginsConfigReader(new CommonConfigHolder(config), null);

			var error = Assert.Throws<GardalorException>(() => reader.GetFullPluginSettingsForChannel(Guid.NewGuid(), Guid.NewGuid()));
			Assert.IsType<CommonConfigException>(error.InnerException);

			var settings = reader.GetFullPluginSettingsForChannel(Guid.NewGuid(), channel.Id);
			Assert.Null(settings.channelSpecificSettings);
			Assert.Null(settings.generalSettings);
		}
	}
}
