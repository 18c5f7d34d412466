using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Email;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Schedule;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.ReportResults;
using MimeKit;
using Xunit;

namespace Gardalor.Tests
{
	// A channel's report is made on a live channel of the program (ProgramFixture), in the config written for it.
	[Collection("The program")]
	public class ReportTests
	{
		private readonly ProgramFixture _program;

		public ReportTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void CsvReportIsMailedWithItsSummaryAndTheTableAttached()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var received = EmailTests.ReceiveOneMail(listener);
				var server = new SmtpServer { ServerAdress = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
				var settings = new MailScheduledReportSettingsForSend(null, server, new MailInfo("cams@example.org", "chief@example.org", "Weekly visitors"), Guid.NewGuid());
				var report = new CsvReportResult("Visitors: 12\nPeak: 14:00", "hour;count\n14;12\n");

				new MailScheduledReportSender().Send(report, settings, CancellationToken.None).Wait(10000);

				Assert.True(received.Wait(10000));
				var log = received.Result;
				Assert.Contains("Subject: Weekly visitors", log);
				Assert.Contains("Visitors: 12<br>Peak: 14:00", log);
				Assert.Contains("Content-Type: text/csv", log);
				Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("hour;count\n14;12\n")), log);
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void ChannelsScheduledReportCountsTheEventsItsLiveChannelHandedItsAnalystHourByHourAndIsMailed()
		{
			var smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			var written = _program.Config;
			var received = EmailTests.ReceiveOneMail(smtp);
			written.Config.SmtpServers = new System.Collections.Generic.List<SmtpServer> { new SmtpServer { ServerAdress = "127.0.0.1", Port = ((IPEndPoint)smtp.LocalEndpoint).Port } };
			var analystId = typeof(ReportAnalyst.ReportAnalyst).GUID;
			var channel = new SecChannel { Id = Guid.NewGuid(), Name = "hall cam", DevTypeId = VirtualCamera.VirtualCameraDevType.TypeId };
			channel.AttachedAnalysts.Add(analystId);
			var task = new ScheduledByIntervalTask(DateTime.Now.AddSeconds(2), 1, ScheduledByIntervalTask.IntervalUnit.Hours) { TaskName = "daily visitors" };
			var report = new MailSendScheduledReportAction
			{
				AnalystId = analystId,
				MailInfo = new MailInfo("cams@example.org", "chief@example.org", "Hall visitors"),
				ReportSettings = new ReportAnalyst.ReportAnalystSettings
				{
					Period = new ReportPeriod(DateTime.UtcNow, TimeSpan.FromHours(3)), ReportType = ScheduledReportType.CSV, EventTypeId = typeof(ExternalEvent).GUID
				}
			};
			// As the client's editor of the action gives it its id and the config's SMTP servers.
			report.Initialize(null, written.Config);
			task.Actions.Add(report);
			var channels = new CameraChannelsLifecycle(new CommonConfigHolder(written.Config));
			var live = channels.CreateChannel(channel);
			var lifecycle = ScheduleTests.StartSchedule(written, channel, task);
			try
			{
				foreach (var raised in new RawEvent[] { new ExternalEvent(), new SwitchToMulticastEvent(), new ExternalEvent() })
					live.CommandProcessor.ExecCommand(new GenerateEventCommand(channel.Id, raised), true);

				Assert.True(received.Wait(15000));
				Assert.Contains("Subject: Hall visitors", received.Result);
				Assert.Contains("Detections from", received.Result);
				var message = MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(received.Result.Substring(received.Result.IndexOf("DATA") + 5))));
				var csv = new MemoryStream();
				message.Attachments.OfType<MimePart>().Single(part => part.ContentType.MimeType == "text/csv").Content.DecodeTo(csv);
				Assert.Equal(new[] { "0", "0", "2" }, Encoding.UTF8.GetString(csv.ToArray()).Split('\n').Skip(1).Where(line => line != "").Select(line => line.Split(';')[1]));
			}
			finally
			{
				lifecycle.StopServices();
				channels.StopServices();
				smtp.Stop();
			}
		}

		[Fact]
		public void LargeTablesGoAsAnAttachmentAndAMismatchedResultIsRefused()
		{
			var generator = new MailScheduledReportContentGenerator();
			var small = generator.GetReportContent(new HtmlTableReportResult("s", "<table></table>"));
			Assert.Equal(2, small.Count);
			Assert.Equal("<table></table>", ((TextPart)small[1]).Text);

			var large = generator.GetReportContent(new HtmlTableReportResult("s", new string('я', 50000)));
			Assert.True(((MimePart)large[1]).IsAttachment);
			Assert.EndsWith(".html", ((MimePart)large[1]).FileName);

			Assert.Throws<InvalidCastException>(() => generator.GetReportContent(new MismatchedResult()));
		}

		[Fact]
		public void ChartIsEmbeddedAsAPngThatTheHtmlRefersTo()
		{
			var chart = new ChartReportResult("s", "<h1>Visitors</h1>", new System.Drawing.Size(2, 2), new byte[16]);
			var body = (MultipartRelated)new MailScheduledReportContentGenerator().GetReportContent(chart)[1];
			var html = body.OfType<TextPart>().Single(p => p.IsHtml).Text;
			var image = body.OfType<MimePart>().Single(p => p.ContentType.MimeType == "image/png");
			Assert.Contains($"<img src=\"cid:{image.ContentId}\">", html);
			Assert.StartsWith("<h1>Visitors</h1>", html);
		}

		class MismatchedResult : IScheduledReportResult
		{
			public ScheduledReportType ReportType => ScheduledReportType.Graph;
			public string ResultSummary => "";
		}
	}
}
