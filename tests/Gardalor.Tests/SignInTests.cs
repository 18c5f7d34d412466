using System;
using System.Linq;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ClientServer;
using Xunit;

namespace Gardalor.Tests
{
	public class SignInTests
	{
		const string EmptyPasswordHash = "d47674ac2c7e54972b55dccb0338e717";

		[Fact]
		public void InternalSignInComparesPasswordHashesIgnoringCaseAndSkipsDirectoryUsers()
		{
			var config = new CommonConfig("");
			var group = config.UserGroups.First();
			config.AddUser(new User { Name = "op", PassHash = "ABCDEF0123", Group = group });
			config.AddUser(new ActiveDirectoryUser("ext", "pw") { PassHash = "ABCDEF0123", Group = group });

			Assert.Equal("op", config.GetAuthorizedUser(AuthInfo.CreateFromStrings("op", "abcdef0123")).Name);
			Assert.Null(config.GetAuthorizedUser(AuthInfo.CreateFromStrings("op", "abcdef0124")));
			Assert.Null(config.GetAuthorizedUser(AuthInfo.CreateFromStrings("OP", "abcdef0123")));
			Assert.Null(config.GetAuthorizedUser(AuthInfo.CreateFromStrings("ext", "ABCDEF0123")));
		}

		[Fact]
		public void AnEmptyPasswordMatchesTheHashOfTheEmptyPasswordEitherWay()
		{
			var group = new UserGroup();
			var users = new[]
			{
				new User { Name = "a", PassHash = "", Group = group },
				new User { Name = "b", PassHash = EmptyPasswordHash.ToUpperInvariant(), Group = group },
			};
			Assert.NotNull(UserAuthorizer.GetAuthorizedUser(AuthInfo.CreateFromStrings("a", EmptyPasswordHash), users));
			Assert.NotNull(UserAuthorizer.GetAuthorizedUser(AuthInfo.CreateFromStrings("b", ""), users));
			Assert.Null(UserAuthorizer.GetAuthorizedUser(AuthInfo.CreateFromStrings("a", "0000"), users));
		}

		[Fact]
		public void DomainLoginFindsTheNamedDirectoryUserElseTheOnlyDirectoryGroup()
		{
			var config = new CommonConfig("");
			var admins = config.UserGroups.First();
			var operators = new UserGroup { Name = "operators" };
			config.AddUserGroup(operators);
			var named = new ActiveDirectoryUser("Ivan@corp.local", null) { Group = admins };
			var adGroup = new ActiveDirectoryGroup("Guards", "corp.local", "S-1") { Group = operators };
			config.AddUser(named);
			config.AddUser(adGroup);

			var login = new AuthInfo { UserName = "ivan@CORP.local", Password = "pw", UserType = UserType.Internal };
			var found = config.FindUserByAuthInfo(login);
			Assert.Equal(named.Id, found.Id);
			Assert.Same(admins, found.Group);
			Assert.Equal("ivan@CORP.local", found.Name);

			var other = config.FindUserByAuthInfo(new AuthInfo { UserName = "petr@corp.local", Password = "pw" });
			Assert.Equal(adGroup.Id, other.Id);
			Assert.Same(operators, other.Group);
		}

		[Fact]
		public void SoleUserOfAConfigIsFoundWithoutACredentialCheck()
		{
			var config = new CommonConfig("hash");
			Assert.Equal("root", config.FindUserByAuthInfo(AuthInfo.CreateFromStrings("anyone", "wrong")).Name);
		}

		[Fact]
		public void DomainLoginIsRefusedWhenTheDirectoryCannotBeReached()
		{
			var users = new User[] { new ActiveDirectoryGroup("Guards", "127.0.0.1", "S-1") { Group = new UserGroup() } };
#pragma warning disable CS0618 // the plain-password directory login that older clients still send
			var login = new AuthInfo { UserName = "ivan@127.0.0.1", Password = "pw", UserType = UserType.ActiveDirectory };
#pragma warning restore CS0618
			Assert.Null(ActiveDirectoryAuthorizer.GetAuthorizedUser(login, users, DateTime.UtcNow.Ticks));
		}

		static ClientAuthorizer Authorizer(CommonConfig config)
		{
			return new ClientAuthorizer(new CommonConfigHolder(config), new RemoteClientControlService(), new RemoteClientRegistry());
		}

		[Fact]
		public void AuthorizerGrantsChannelsByGroupBindings()
		{
			var config = new CommonConfig("");
			var admins = config.UserGroups.First();
			var operators = new UserGroup { Name = "operators" };
			config.AddUserGroup(operators);
			var channel = new SecChannel { Id = Guid.NewGuid() };
			var channels = new ChannelsConfig();
			channels.AddChannel(null, channel);
			config.SetChannelsConfig(channels);
			config.AllowRTchannel(channel.Id, operators);
			var authorizer = Authorizer(config);

			Assert.True(authorizer.IsGrantedRtForGroup(operators, channel.Id));
			Assert.False(authorizer.IsGrantedArchiveForGroup(operators, channel.Id));
			Assert.True(authorizer.IsGrantedArchiveForGroup(admins, channel.Id));
			Assert.False(authorizer.IsGrantedRtForGroup(admins, Guid.NewGuid()));
			Assert.True(authorizer.IsGrantedRtForGroup(operators, CoreEvent.SystemEventId));
			Assert.True(authorizer.CanConfigure(AuthInfo.GetDefault()));
		}

		[Fact]
		public void AuthorizeUserReportsBlockedUsersFailedLoginsAndTheSuperUser()
		{
			var config = new CommonConfig("");
			config.AddUser(new User { Name = "blocked", PassHash = "AA", Group = config.UserGroups.First(), IsBlocked = true });
			var authorizer = Authorizer(config);
			var client = new ClientConnectionInfo(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 5000), 1, Guid.NewGuid(), default(ClientType), Guid.Empty);

			var root = authorizer.AuthorizeUser(AuthInfo.GetDefault(), client);
			Assert.Equal(AuthStatus.Success, root.Status);
			Assert.Equal("root", root.User.Name);
			Assert.Equal(AuthStatus.UserBlocked, authorizer.AuthorizeUser(AuthInfo.CreateFromStrings("blocked", "aa"), client).Status);
			Assert.Equal(AuthStatus.AuthorizationFailed, authorizer.AuthorizeUser(AuthInfo.CreateFromStrings("root", "x"), client).Status);
			var super = authorizer.AuthorizeUser(AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass), client);
			Assert.Equal(AuthStatus.Success, super.Status);
			Assert.Null(super.User);
			Assert.False(authorizer.IsUserBlocked(AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass)));
			Assert.True(authorizer.IsUserBlocked(AuthInfo.CreateFromStrings("blocked", "AA")));
			Assert.Throws<ArgumentNullException>(() => authorizer.IsUserBlocked(null));
		}

		[Fact]
		public void SuperUserLoginNeedsTheExactNameWhileOnlyTheConfigCheckIgnoresPasswordCase()
		{
			var config = new CommonConfig("");
			var authorizer = Authorizer(config);
			var exact = AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass);
			var upper = AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass.ToUpperInvariant());

			Assert.True(authorizer.AuthenticateSuperUser(exact));
			Assert.False(authorizer.AuthenticateSuperUser(upper));
			Assert.True(config.CheckSuperUser(upper));
			Assert.False(config.CheckSuperUser(AuthInfo.CreateFromStrings(config.SuperUser.ToUpperInvariant(), config.SuperPass)));
		}
	}
}
