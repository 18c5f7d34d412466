using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Action_;
using Gardalor.Email;
using MimeKit;
using Xunit;

namespace Gardalor.Tests
{
	public class EmailTests
	{
		/// <summary>
		/// Accepts one SMTP session on 127.0.0.1 without authentication and returns what the client sent.
		/// </summary>
		internal static Task<string> ReceiveOneMail(TcpListener listener)
		{
			return Task.Run(() =>
			{
				using (var client = listener.AcceptTcpClient())
				using (var stream = client.GetStream())
				using (var reader = new StreamReader(stream, Encoding.ASCII))
				using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
				{
					var log = new StringBuilder();
					writer.WriteLine("220 localhost");
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						log.AppendLine(line);
						if (line.StartsWith("DATA"))
						{
							writer.WriteLine("354 go on");
							while ((line = reader.ReadLine()) != ".")
								log.AppendLine(line);
							writer.WriteLine("250 queued");
						}
						else if (line.StartsWith("QUIT"))
						{
							writer.WriteLine("221 bye");
							break;
						}
						else
							writer.WriteLine("250 ok");
					}
					return log.ToString();
				}
			});
		}

		[Fact]
		public void MessageIsSentToTheConfiguredSmtpServerWithItsAttachments()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var received = ReceiveOneMail(listener);
				var server = new SmtpServer { ServerAdress = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
				var mail = new MailInfo("cams@example.org", "guard@example.org; chief@example.org", "Motion at the gate");
				var parts = new List<MimeEntity> { new TextPart("plain") { Text = "report body" } };

				new EmailSender(parts, server, mail).SendWithPassword();

				Assert.True(received.Wait(10000));
				var log = received.Result;
				Assert.Contains("MAIL FROM:<cams@example.org>", log);
				Assert.Contains("RCPT TO:<guard@example.org>", log);
				Assert.Contains("RCPT TO:<chief@example.org>", log);
				Assert.Contains("Subject: Motion at the gate", log);
				Assert.Contains("report body", log);
				Assert.DoesNotContain("AUTH", log);
			}
			finally
			{
				listener.Stop();
			}
		}

		internal static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Answers one token request on 127.0.0.1 with the given JSON and returns the form that was posted.
		/// </summary>
		static string RefreshThroughTokenServer(SmtpServer server, string answer, out Exception sendError)
		{
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add($"http://127.0.0.1:{port}/");
				listener.Start();
				var form = Task.Run(() =>
				{
					var context = listener.GetContext();
					var posted = new StreamReader(context.Request.InputStream).ReadToEnd();
					var body = Encoding.UTF8.GetBytes(answer);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
					return posted;
				});
				server.TokenUri = $"http://127.0.0.1:{port}/token";
				server.ServerAdress = "127.0.0.1";
				server.Port = FreePort();
				var mail = new MailInfo("cams@example.org", "chief@example.org", "s");
				sendError = Record.Exception(() => new EmailSender(new List<MimeEntity>(), server, mail).SendWithOAuth());
				Assert.True(form.Wait(5000), sendError?.ToString());
				return form.Result;
			}
		}

		[Fact]
		public void ExpiredOAuthTokenIsRenewedBeforeSendingAndAFailedRenewalStopsTheSend()
		{
			var server = new SmtpServer { ClientId = "id", ClientSecret = "secret", RefreshToken = "r1", AccessToken = "old", ExpireTimeUtc = DateTime.UtcNow.AddSeconds(5) };
			var form = RefreshThroughTokenServer(server, "{\"access_token\":\"new\",\"expires_in\":\"3600\"}", out var error);
			Assert.Equal("client_id=id&client_secret=secret&refresh_token=r1&grant_type=refresh_token", form);
			Assert.Equal("new", server.AccessToken);
			Assert.Equal("r1", server.RefreshToken);
			Assert.InRange(server.ExpireTimeUtc, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
			Assert.NotNull(error);

			server.ExpireTimeUtc = DateTime.MinValue;
			RefreshThroughTokenServer(server, "{\"error\":\"invalid_grant\"}", out error);
			Assert.Equal("oauth token refresh error", error.Message);
			Assert.Equal("new", server.AccessToken);

			// A secret and a refresh token with plus, slash and equals signs reach the token server as they are.
			server.ClientSecret = "s+1/2=";
			server.RefreshToken = "1//r+t=";
			server.ExpireTimeUtc = DateTime.MinValue;
			form = RefreshThroughTokenServer(server, "{\"access_token\":\"new\",\"expires_in\":\"3600\"}", out error);
			var values = new Dictionary<string, string>();
			foreach (var pair in form.Split('&'))
				values[pair.Substring(0, pair.IndexOf('='))] = WebUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1));
			Assert.Equal("s+1/2=", values["client_secret"]);
			Assert.Equal("1//r+t=", values["refresh_token"]);
		}

		[Fact]
		public void OnlyTheExactGmailAndYandexHostsAreKnownMailServices()
		{
			Assert.Equal(Gardalor.Email.MailService.Gmail, MailServiceResolver.ToMailService("smtp.gmail.com"));
			Assert.Equal(Gardalor.Email.MailService.Yandex, MailServiceResolver.ToMailService("smtp.yandex.ru"));
			Assert.Equal(Gardalor.Email.MailService.Other, MailServiceResolver.ToMailService("SMTP.gmail.com"));
			Assert.Equal(Gardalor.Email.MailService.Other, MailServiceResolver.ToMailService(null));
			Assert.Equal(Gardalor.Action_.MailService.Yandex, MailServiceFinder.FindByAddr("smtp.yandex.ru"));
			Assert.Equal(Gardalor.Action_.MailService.Other, MailServiceFinder.FindByAddr("smtp.yandex.ru "));
		}
	}
}
