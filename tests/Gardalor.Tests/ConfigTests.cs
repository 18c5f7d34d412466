using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	public class ConfigTests
	{
		static CommonConfig ConfigWithChannel(out SecChannel channel, out UserGroup operators)
		{
			var config = new CommonConfig("");
			operators = new UserGroup { Name = "operators" };
			config.AddUserGroup(operators);
			config.AddUser(new User { Name = "op", PassHash = "ABCDEF", Group = operators });
			channel = new SecChannel { Id = Guid.NewGuid(), Name = "cam" };
			var channels = new ChannelsConfig();
			channels.AddChannel(null, channel);
			config.SetChannelsConfig(channels);
			return config;
		}

		[Fact]
		public void NewConfigHasARootAdministratorWithEmptyPasswordAndARandomSuperUser()
		{
			var config = new CommonConfig("");
			var root = config.GetAuthorizedUser(AuthInfo.GetDefault());
			Assert.NotNull(root);
			Assert.True(root.Group.IsAdmin);
			Assert.Equal(7, config.ActualSchemaVersion);
			Assert.False(config.CheckSuperUser(AuthInfo.GetDefault()));
			Assert.NotEqual(config.SuperUser, new CommonConfig("").SuperUser);
		}

		[Fact]
		public void DeepCopyKeepsUsersGroupsAndChannelRights()
		{
			var config = ConfigWithChannel(out var channel, out var operators);
			config.AllowRTchannel(channel.Id, operators);
			config.ForbidArchiveChannel(channel.Id, operators);

			var copy = config.GetDeepCopy();

			Assert.NotSame(config, copy);
			Assert.Equal(config.Id, copy.Id);
			Assert.Equal(new[] { "root", "op" }, copy.Users.Select(u => u.Name));
			var copiedGroup = copy.GetGroupByName("operators");
			Assert.True(copy.ChannelsBindings[channel.Id].IsArchiveForbidden(copiedGroup));
			Assert.False(copy.ChannelsBindings[channel.Id].IsRealTimeForbidden(copiedGroup));
			Assert.Same(copiedGroup, copy.GetUserByName("op").Group);
		}

		[Fact]
		public void ZippedConfigUnzipsToTheSameUsersAndSchema()
		{
			var config = ConfigWithChannel(out var channel, out _);
			var zipped = ConfigZipper.GetZippedConfig(config);
			var unzipped = ConfigZipper.GetUnzippedConfig(zipped);
			Assert.Equal(config.Id, unzipped.Id);
			Assert.Equal(config.SuperPass, unzipped.SuperPass);
			Assert.Equal(7, unzipped.ActualSchemaVersion);
			Assert.NotNull(unzipped.ChannelsConfig.GetChannel(channel.Id));
			Assert.ThrowsAny<Exception>(() => ConfigZipper.GetUnzippedConfig(new byte[] { 1, 2, 3 }));
		}

		static void SetSchemaVersion(CommonConfig config, int version)
		{
			typeof(CommonConfig).GetField("_actualSchemaVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(config, version);
		}

		[Fact]
		public void ConfigOfAnOlderSchemaIsUpgradedStepByStepWhenLoaded()
		{
			var config = ConfigWithChannel(out var channel, out _);
			channel.VideoResolution = (VideoResolutions)1;
			channel.IsLegacyInteractiveSearchEnabled = false;
			SetSchemaVersion(config, 2);

			var loaded = config.GetDeepCopy();

			Assert.Equal(7, loaded.ActualSchemaVersion);
			var upgraded = loaded.ChannelsConfig.GetChannel(channel.Id);
			Assert.Equal((VideoResolutions)20, upgraded.VideoResolution);
			Assert.True(upgraded.IsLegacyInteractiveSearchEnabled);
			Assert.Equal(SystemEditions.ST, loaded.SystemEdition);
			Assert.NotNull(upgraded.MainStreamSettings);
			Assert.Equal(StreamTypes.Main, upgraded.ArchiveStreamType);
		}

		[Fact]
		public void ConfigOfANewerSchemaIsTakenAsTheCurrentOneWithoutUpgrade()
		{
			var config = ConfigWithChannel(out var channel, out _);
			channel.VideoResolution = (VideoResolutions)1;
			SetSchemaVersion(config, 9);

			var loaded = config.GetDeepCopy();

			Assert.Equal(7, loaded.ActualSchemaVersion);
			Assert.Equal((VideoResolutions)1, loaded.ChannelsConfig.GetChannel(channel.Id).VideoResolution);
		}

		[Fact]
		public void NewChannelIsForbiddenToGroupsThatMayNotSeeNewCamerasAndConfigurableOnlyByAdmins()
		{
			var config = ConfigWithChannel(out var channel, out var operators);
			var bindings = config.ChannelsBindings[channel.Id];
			var admins = config.GetGroupByName(config.UserGroups.First().Name);

			Assert.True(bindings.IsRealTimeForbidden(operators));
			Assert.True(bindings.IsConfigureForbidden(operators));
			Assert.False(bindings.IsRealTimeForbidden(admins));
			Assert.False(bindings.IsConfigureForbidden(admins));

			config.SetChannelsConfig(new ChannelsConfig());
			Assert.False(config.ChannelsBindings.ContainsKey(channel.Id));
		}

		[Fact]
		public void RightsChangesRejectUnknownChannelsAndGroups()
		{
			var config = ConfigWithChannel(out var channel, out var operators);
			Assert.Throws<GardalorException>(() => config.ForbidRTchannel(Guid.NewGuid(), operators));
			Assert.Throws<GardalorException>(() => config.ForbidRTchannel(channel.Id, new UserGroup { Name = "stranger" }));

			config.AllowRTchannel(channel.Id, operators);
			Assert.False(config.ChannelsBindings[channel.Id].IsRealTimeForbidden(operators));
		}

		[Fact]
		public void RemovingAGroupRemovesItsUsersAndLiftsItsChannelRestrictions()
		{
			var config = ConfigWithChannel(out var channel, out var operators);
			config.RemoveUserGroup(operators);

			Assert.False(config.UserExists("op"));
			Assert.False(config.UserGroupExists("operators"));
			Assert.Empty(config.ChannelsBindings[channel.Id].GetAllForbiddenRealTimeGroups());
			Assert.Throws<GardalorException>(() => config.RemoveUserGroup(operators));
		}

		[Fact]
		public void IntegrityCheckRefusesBindingsToUnknownGroupsAndChannelsWithoutBindings()
		{
			var config = ConfigWithChannel(out var channel, out var operators);
			config.RemoveUserGroups(new System.Collections.Generic.List<UserGroup> { operators });
			config.CheckConfigIntegrityAndFixIfCan();

			config.ChannelsBindings[channel.Id].ForbidArchiveForGroup(new UserGroup { Name = "gone" });
			Assert.Throws<CommonConfigException>(() => config.CheckConfigIntegrityAndFixIfCan());

			var unbound = ConfigWithChannel(out var other, out _);
			unbound.ChannelsBindings.Remove(other.Id);
			Assert.Throws<CommonConfigException>(() => unbound.CheckConfigIntegrityAndFixIfCan());
		}

		[Fact]
		public void RemovingAServerClearsItFromForbiddenListsAndUnknownServersThrow()
		{
			var config = ConfigWithChannel(out _, out var operators);
			var server = new SecServer { Id = Guid.NewGuid() };
			config.AddServerAndForbidForOtherJuniorAdmins(Guid.Empty, server);
			Assert.False(config.UserGroupHasSecServer(operators.Id, server.Id));
			Assert.True(config.UserGroupHasSecServer(config.UserGroups.First().Id, server.Id));

			config.RemoveServer(server);
			Assert.Throws<GardalorException>(() => config.RemoveServer(server));
		}

		[Fact]
		public void ChannelsConfigRejectsDuplicateChannelsAndUnknownParents()
		{
			var channels = new ChannelsConfig();
			var channel = new SecChannel { Id = Guid.NewGuid() };
			channels.AddChannel(null, channel);
			Assert.Throws<ChannelsConfigException>(() => channels.AddChannel(null, channel));
			Assert.Throws<GardalorException>(() => channels.AddChannel(new SecObject(), new SecChannel { Id = Guid.NewGuid() }));
			Assert.Same(channel, channels.GetChannel(channel.Id));
		}

		[Fact]
		public void FolderIsAddedAsACopyAndRemovedWithItsChannels()
		{
			var channels = new ChannelsConfig();
			var folder = new SecObject();
			var inner = new SecChannel { Id = Guid.NewGuid() };
			folder.channels.Add(inner);
			channels.AddSecObject(null, folder);

			Assert.True(channels.HasSecObject(folder.Id));
			Assert.NotSame(inner, channels.GetChannel(inner.Id));
			Assert.Throws<ChannelsConfigException>(() => channels.AddSecObject(null, folder));

			channels.RemoveSecObject(folder.Id);
			Assert.False(channels.HasSecChannel(inner.Id));
			Assert.False(channels.HasSecObject(folder.Id));
			Assert.Empty(channels.RootSecObject.childObjects);
		}

		static void WriteJournal(string path, byte[] first, byte[] second)
		{
			using (var writer = new System.IO.BinaryWriter(System.IO.File.Create(path + ".tr")))
			{
				writer.Write(new Guid(0x5ce032da, 0x6a50, 0x4b8e, 0xBC, 0xF2, 0xC8, 0x4C, 0xEE, 0x8C, 0xC5, 0x74).ToByteArray());
				writer.Write(first.Length);
				writer.Write(first);
				writer.Write(second.Length);
				writer.Write(second);
			}
		}

		[Fact]
		public void SavedFileIsReadBackAndAJournalLeftByAnInterruptedSaveIsReplayedOnlyWhenWhole()
		{
			var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gardalor-tests-" + Guid.NewGuid().ToString("N"));
			var path = System.IO.Path.Combine(dir, "config.bin");
			try
			{
				Assert.True(AtomicFile.WriteFile(path, new byte[] { 1, 2, 3 }));
				Assert.False(System.IO.File.Exists(path + ".tr"));
				Assert.Equal(new byte[] { 1, 2, 3 }, AtomicFile.ReadFile(path));

				WriteJournal(path, new byte[] { 9, 9 }, new byte[] { 9, 9 });
				Assert.Equal(new byte[] { 9, 9 }, AtomicFile.ReadFile(path));
				Assert.False(System.IO.File.Exists(path + ".tr"));

				WriteJournal(path, new byte[] { 7, 7 }, new byte[] { 7, 0 });
				Assert.Equal(new byte[] { 9, 9 }, AtomicFile.ReadFile(path));
				Assert.False(System.IO.File.Exists(path + ".tr"));
				Assert.Null(AtomicFile.ReadFile(System.IO.Path.Combine(dir, "missing.bin")));
			}
			finally
			{
				System.IO.Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void FileNamedWithoutAFolderIsSavedInTheCurrentFolder()
		{
			var dir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gardalor-tests-" + Guid.NewGuid().ToString("N"))).FullName;
			var current = Environment.CurrentDirectory;
			try
			{
				Environment.CurrentDirectory = dir;
				Assert.True(AtomicFile.WriteFile("config.bin", new byte[] { 4, 5 }));
				Assert.Equal(new byte[] { 4, 5 }, System.IO.File.ReadAllBytes(System.IO.Path.Combine(dir, "config.bin")));
			}
			finally
			{
				Environment.CurrentDirectory = current;
				System.IO.Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void IpDeviceUpgradeTurnsAnSdCardIntoDeviceArchive()
		{
			var sd = new SecChannel { SDCardEnabled = true };
			CommonConfig.CheckAndUpgradeIpDeviceConfig(sd);
			Assert.True(sd.IsUseDeviceArchive);
			Assert.Equal(DeviceStorageType.SdCard, sd.DeviceStorageType);

			var rtsp = new SecChannel { IsUseDeviceArchive = true };
			CommonConfig.CheckAndUpgradeIpDeviceConfig(rtsp);
			Assert.Equal(DeviceStorageType.RtspIp, rtsp.DeviceStorageType);
		}
	}
}
