using System;
using System.Linq;
using Gardalor.Config;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using Xunit;

namespace Gardalor.Tests
{
	public class DiagnosticsTests
	{
		[Fact]
		public void RegistryReportsAnIssueOnceAndItsLaterResolveOrRemovalInOrder()
		{
			var registry = new DefaultConfigurator();
			var events = new System.Collections.Generic.List<string>();
			registry.IssueDetected += i => events.Add("detected " + i.Initiator);
			registry.IssueResolved += i => events.Add("resolved " + i.Initiator);
			registry.IssueRemoved += i => events.Add("removed " + i.Initiator);
			var start = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			InternalIssue Issue(string initiator, IssueStatus status, int minute) =>
				new InternalIssue(IssueCode.ArchiveHasBadStatus) { Initiator = initiator, Status = status, DateTime = start.AddMinutes(minute) };

			registry.AddIssue(Issue("disk C", IssueStatus.Actual, 0));
			registry.AddIssue(Issue("disk C", IssueStatus.Actual, 1));
			registry.ResolveIssue(Issue("disk C", IssueStatus.Resolved, -1));
			registry.ResolveIssue(Issue("disk C", IssueStatus.Resolved, 2));
			registry.AddIssue(Issue("disk D", IssueStatus.Actual, 0));
			registry.SetIssueStatus(IssueCode.ArchiveHasBadStatus, "disk D", IssueStatus.Actual);
			registry.DispatchQueuedEvents();

			Assert.Equal(new[] { "detected disk C", "resolved disk C", "detected disk D", "removed disk D" }, events);
			var left = Assert.Single(registry.GetIssues());
			Assert.Equal(IssueStatus.Resolved, left.Status);
			registry.Dispose();
		}

		[Fact]
		public void IssueTravelsAsJsonWithItsCodeAsNumberAndNameAndItsStatusByName()
		{
			var issue = new SelfDiagnosticsIssue
			{
				SelfDiagnosticsIssueCode = IssueCode.ArchiveHasBadStatus,
				SelfDiagnosticsIssueStatus = SelfDiagnosticsIssueStatus.Resolved,
				Initiator = "archive",
			};
			var json = JsonHelper.SerializeJson(issue);
			Assert.Contains($"\"IssueCode\":{(int)IssueCode.ArchiveHasBadStatus}", json);
			Assert.Contains("\"Description\":\"ArchiveHasBadStatus\"", json);
			Assert.Contains("\"IssueStatus\":\"Resolved\"", json);

			var read = JsonHelper.DeserializeJson<SelfDiagnosticsIssue>(json);
			Assert.Equal(IssueCode.ArchiveHasBadStatus, read.SelfDiagnosticsIssueCode);
			Assert.Equal(SelfDiagnosticsIssueStatus.Resolved, read.SelfDiagnosticsIssueStatus);
			Assert.Equal(issue.DateTime, read.DateTime);
		}

		[Fact]
		public void EditionNamesReadBackAndNvrEditionsAloneManageTheMachine()
		{
			foreach (BrirarelEditions edition in Enum.GetValues(typeof(BrirarelEditions)))
				Assert.Equal(edition, MacroscopEditionCapabilities.GetEditionByDescriptionString(MacroscopEditionCapabilities.GetEditionDescription(edition)));
			Assert.Throws<ArgumentOutOfRangeException>(() => MacroscopEditionCapabilities.GetEditionByDescriptionString("linux"));

			Assert.True(MacroscopEditionCapabilities.IsSupportUpdate(BrirarelEditions.LinuxNvr));
			Assert.False(MacroscopEditionCapabilities.IsSupportUpdate(BrirarelEditions.Windows));
			Assert.False(MacroscopEditionCapabilities.IsSupportArchivePathChange(BrirarelEditions.WindowsNvr));
			Assert.False(MacroscopEditionCapabilities.IsSupportAnalyze(BrirarelEditions.Linux));
			Assert.True(MacroscopEditionCapabilities.IsSupportNetworkSharing(BrirarelEditions.WindowsNvr));
		}

		[Fact]
		public void ServerIsHealthyOnlyWhenActiveWithoutSavingDriveOrSmartErrors()
		{
			Gardalor.ClientServer.ServerInfo Active() => new Gardalor.ClientServer.ServerInfo { ServerState = ServerStates.Active, LicenseParameters = new LicParams() };
			Assert.True(ServerStatusFormatter.IsServerHealthy(Active()));
			Assert.False(ServerStatusFormatter.IsServerHealthy(null));

			var stopped = Active();
			stopped.ServerState = ServerStates.Undefined;
			Assert.False(ServerStatusFormatter.IsServerHealthy(stopped));

			var dbFailing = Active();
			dbFailing.IsErrorInDbSaving = true;
			Assert.False(ServerStatusFormatter.IsServerHealthy(dbFailing));

			var badDrive = Active();
			badDrive.CachedLogicDrives = new System.Collections.Generic.List<ArchiveDriveSettings> { new ArchiveDriveSettings(), new ArchiveDriveSettings { DriveStatus = ArchiveDriveStatus.DublicateDriveName } };
			Assert.False(ServerStatusFormatter.IsServerHealthy(badDrive));

			var failingDisk = Active();
			failingDisk.HardDrivesSMART = new System.Collections.Generic.List<DriveHardwareSmartInfo> { new DriveHardwareSmartInfo { IsSMARTAvaliable = true, IsSMARTEnabled = true, SMARTSelfTestResultPassed = false } };
			Assert.False(ServerStatusFormatter.IsServerHealthy(failingDisk));
			failingDisk.HardDrivesSMART[0].IsSMARTEnabled = false;
			Assert.True(ServerStatusFormatter.IsServerHealthy(failingDisk));
		}

		[Fact]
		public void BuildInfoNamesEachRepositoryWithItsBranchAndCommit()
		{
			var repositories = GitInfoReporter.GetRepositories().ToList();
			Assert.Equal(new[] { "Core", "Integration" }, repositories.Select(r => r.RepName));
			Assert.Equal("release/3.6", repositories[0].BranchName);
			Assert.Equal(40, repositories[1].LastCommitHash.Length);
		}

		[Fact]
		public void ChannelStatisticsLogLeftByAnEarlierRunIsContinuedFromItsHeaderTime()
		{
			var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			new Gardalor.Log.LogService.BinaryLogWriter<JoystickState>("channels.blog", dir).LogInfo(new JoystickState());
			new Gardalor.Log.LogService.BinaryLogWriter<JoystickState>("channels.blog", dir).LogInfo(new JoystickState());

			var bytes = System.IO.File.ReadAllBytes(System.IO.Path.Combine(dir, "channels.blog"));
			using (var reader = new RecordReader(new System.IO.MemoryStream(bytes, 0, bytes.Length, false, true)))
			{
				reader.GetCurrentItem();
				for (int i = 0; i < 2; i++)
				{
					Assert.True(reader.TryReadNext(out var record));
					Assert.InRange(record.Timestamp.UtcDateTime, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
				}
				Assert.False(reader.TryReadNext(out _));
			}
			System.IO.Directory.Delete(dir, true);
		}

		[Fact]
		public void ChannelStatisticsLogPastItsTwoByteMinuteOffsetsIsRotatedBeforeTheNextRecord()
		{
			var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			var path = System.IO.Path.Combine(dir, "channels.blog");
			new Gardalor.Log.LogService.BinaryLogWriter<JoystickState>("channels.blog", dir).LogInfo(new JoystickState());
			var old = System.IO.File.ReadAllBytes(path);
			BitConverter.GetBytes(DateTime.UtcNow.AddDays(-50).ToBinary()).CopyTo(old, 12);
			System.IO.File.WriteAllBytes(path, old);

			new Gardalor.Log.LogService.BinaryLogWriter<JoystickState>("channels.blog", dir).LogInfo(new JoystickState());

			Assert.True(System.IO.File.Exists(path + ".1"));
			var bytes = System.IO.File.ReadAllBytes(path);
			using (var reader = new RecordReader(new System.IO.MemoryStream(bytes, 0, bytes.Length, false, true)))
			{
				reader.GetCurrentItem();
				Assert.True(reader.TryReadNext(out var record));
				Assert.InRange(record.Timestamp.UtcDateTime, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
				Assert.False(reader.TryReadNext(out _));
			}
			System.IO.Directory.Delete(dir, true);
		}
	}
}
