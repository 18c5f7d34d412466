using System;
using System.Windows;
using Gardalor.Analysis.ActivityMonitoring;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	public class AnalysisTests
	{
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
