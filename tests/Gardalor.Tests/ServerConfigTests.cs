using System;
using System.Linq;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	/// <summary>
	/// The config file and sign-in on the program's own container (TestConfig.ProgramServices),
	/// behind the licence.
	/// </summary>
	public class ServerConfigTests
	{
		static readonly ClientConnectionInfo Client = new ClientConnectionInfo(new IPEndPoint(IPAddress.Loopback, 5000), 1, Guid.Empty, ClientType.Desktop, Guid.Empty);

		[Fact]
		public void TheProgramsContainerServesTheConfigFilesUsersAndServer()
		{
			var config = TestConfig.ProgramServices.GetService<ICommonConfigReader>().GetCommonConfig();
			Assert.Equal(TestConfig.ProgramConfig.Config.Id, config.Id);
			Assert.Equal(new[] { "root", "user" }, config.Users.Select(user => user.Name));
			Assert.Equal(TestConfig.ProgramConfig.SslPort, config.GetServer(TestConfig.ProgramConfig.ServerId).SslPort);
		}

		[Fact]
		public void SignInChecksTheConfigsUsersAndRefusesOthersWithoutAnError()
		{
			var authorizator = TestConfig.ProgramServices.GetService<IAuthorizator>();
			var admin = authorizator.AuthorizeUser(AuthInfo.CreateFromStrings("root", MD5Helper.MD5Hash(TestConfig.AdminPassword)), Client);
			Assert.Equal(AuthStatus.Success, admin.Status);
			Assert.True(admin.User.Group.CanConfigure);
			var user = authorizator.AuthorizeUser(AuthInfo.CreateFromStrings("user", MD5Helper.MD5Hash(TestConfig.UserPassword)), Client);
			Assert.Equal(AuthStatus.Success, user.Status);
			Assert.False(user.User.Group.CanConfigure);

			var wrongPassword = AuthInfo.CreateFromStrings("user", MD5Helper.MD5Hash(TestConfig.AdminPassword));
			var unknown = AuthInfo.CreateFromStrings("nobody", MD5Helper.MD5Hash(TestConfig.UserPassword));
			Assert.Equal(AuthStatus.AuthorizationFailed, authorizator.AuthorizeUser(wrongPassword, Client).Status);
			Assert.Equal(AuthStatus.AuthorizationFailed, authorizator.AuthorizeUser(unknown, Client).Status);
			Assert.False(TestConfig.ProgramServices.GetService<IAuthenticator>().IsUserBlocked(unknown));
		}

		[Fact]
		public void TheProgramsTimeZoneServiceFollowsTheServersConfig()
		{
			var config = TestConfig.ProgramServices.GetService<ICommonConfigReader>().GetCommonConfig();
			var timeZones = TestConfig.ProgramServices.GetService<ITimeZoneService>();
			var considered = config.ConsiderTimeZones;
			config.ConsiderTimeZones = true;
			try
			{
				Assert.True(timeZones.ConsiderTimeZones);
			}
			finally
			{
				config.ConsiderTimeZones = considered;
			}
		}

		[Fact]
		public void AConfigReadWithoutItsUserListSignsNobodyIn()
		{
			var config = new CommonConfig("");
			typeof(CommonConfig).GetField("users", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(config, null);
			Assert.Null(config.GetAuthorizedUser(AuthInfo.GetDefault()));
		}
	}
}
