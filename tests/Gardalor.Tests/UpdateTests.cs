using System;
using System.Linq;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	public class UpdateTests
	{
		static CommonConfig ConfigWithGroups(out UserGroup configurators, out UserGroup operators, out SecChannel channel)
		{
			var config = new CommonConfig("");
			configurators = new UserGroup { Name = "configurators", CanConfigure = true, FullConfigAccess = true };
			operators = new UserGroup { Name = "operators", CanAccessNewCamera = true };
			config.AddUserGroup(configurators);
			config.AddUserGroup(operators);
			config.AddUser(new User { Name = "cfg", Group = configurators });
			config.AddUser(new User { Name = "op", Group = operators, IsBlocked = true });
			channel = new SecChannel { Id = Guid.NewGuid() };
			var channels = new ChannelsConfig();
			channels.AddChannel(null, channel);
			config.SetChannelsConfig(channels);
			return config;
		}

		[Fact]
		public void EnterpriseUpdateTurnsConfiguratorsIntoJuniorAdminsAndMovesTheirUsersToAdmins()
		{
			var config = ConfigWithGroups(out var configurators, out var operators, out var channel);
			var updater = new EnterpriseEditionUpdater();
			Assert.True(updater.NeedToUpdate(config));

			updater.Update(config);

			Assert.Equal(ProductEditions.Enterprise, config.ProductEdition);
			Assert.False(updater.NeedToUpdate(config));
			Assert.True(configurators.IsJuniorAdmin);
			var cfgGroup = config.GetUserByName("cfg").Group;
			Assert.True(cfgGroup.IsAdmin);
			Assert.NotSame(configurators, cfgGroup);
			Assert.True(config.ChannelsBindings[channel.Id].IsConfigureForbidden(operators));
			Assert.Throws<ArgumentNullException>(() => updater.Update(null));
		}

		[Fact]
		public void LiteUpdateGivesJuniorAdminsFullRightsBackUnblocksUsersAndDropsArchiveEpisodes()
		{
			var config = ConfigWithGroups(out var configurators, out var operators, out var channel);
			configurators.FullConfigAccess = false;
			configurators.CanAccessArchiveEpisodes = true;
			config.ArchiveServiceSettings.IsArchiveServiceEnabled = true;
			config.ProductEdition = ProductEditions.Enterprise;
			var updater = new LiteEditionUpdater();
			Assert.True(updater.NeedToUpdate(config));

			updater.Update(config);

			Assert.Equal(ProductEditions.Lite, config.ProductEdition);
			Assert.True(configurators.IsAdmin);
			Assert.False(configurators.CanAccessArchiveEpisodes);
			Assert.False(config.ArchiveServiceSettings.IsArchiveServiceEnabled);
			Assert.False(config.GetUserByName("op").IsBlocked);
			Assert.False(config.ChannelsBindings[channel.Id].IsConfigureForbidden(operators));
		}
	}
}
