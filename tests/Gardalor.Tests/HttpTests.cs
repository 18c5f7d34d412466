using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Network;
using Gardalor.Util;
using Xunit;

namespace Gardalor.Tests
{
	public class HttpTests
	{
		// An HttpListener started on a free loopback port; address is its base URL.
		static HttpListener ListenOnFreePort(out string address)
		{
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(address);
			listener.Start();
			return listener;
		}

		[Fact]
		public void TextAnswerIsSentAsUtf8WithItsStatusAndContentType()
		{
			using (var listener = ListenOnFreePort(out var address))
			{
				var serve = Task.Run(() =>
				{
					var context = listener.GetContext();
					HttpResponseWriter.WriteText(context.Response, HttpStatusCode.Forbidden, "доступ закрыт");
					context.Response.Close();
				});

				var request = WebRequest.CreateHttp(address + "configex?login=root");
				request.Proxy = null;
				var error = Assert.Throws<WebException>(() => request.GetResponse());
				using (var response = (HttpWebResponse)error.Response)
				using (var body = new MemoryStream())
				{
					response.GetResponseStream().CopyTo(body);
					Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
					Assert.StartsWith("text/plain", response.ContentType);
					var expected = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("доступ закрыт" + Environment.NewLine)).ToArray();
					Assert.Equal(expected, body.ToArray());
				}
				serve.Wait(5000);
			}
		}

		[Fact]
		public void AClientWhoseProxyNamesItByHostKeepsItsOwnAddress()
		{
			using (var listener = ListenOnFreePort(out var address))
			{
				var request = WebRequest.CreateHttp(address);
				request.Proxy = null;
				request.Headers["X-Forwarded-For"] = "office-pc, 127.0.0.1";
				var answer = request.GetResponseAsync();
				// As HttpNetworkServer reads the client's address of each accepted context.
				var context = listener.GetContext();
				var endPoint = new HttpRequestAdapter(context.Request).GetEndPoint();
				context.Response.Close();
				answer.Wait(5000);

				Assert.Equal(context.Request.RemoteEndPoint, endPoint);
			}
		}

		[Fact]
		public void AFormPostedThroughTheWebClientKeepsItsBoundary()
		{
			using (var listener = ListenOnFreePort(out var address))
			{
				var form = new System.Net.Http.MultipartFormDataContent("GardalorForm");
				form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 1, 2, 3 }), "snapshot", "cam1.jpg");
				var answer = new WebRequestClient().PostAsync(address + "upload", form);
				var context = listener.GetContext();
				var contentType = context.Request.ContentType;
				context.Response.Close();
				answer.Wait(5000);

				Assert.Equal("multipart/form-data; boundary=\"GardalorForm\"", contentType);
			}
		}

		[Fact]
		public void QueryParametersAreDecodedWithLowercasedNamesAndTheFirstDuplicateWins()
		{
			var query = HttpRequestParamsParser.ParseQuery("/site?Login=Ivan+Petrov&login=other&pass=a%3Db=c&flag&channel=%22x%22");
			Assert.Equal("Ivan Petrov", query["login"]);
			Assert.Equal("a=b=c", query["pass"]);
			Assert.Equal("x", query["channel"]);
			Assert.False(query.ContainsKey("flag"));
			Assert.Equal(3, query.Count);

			Assert.Empty(HttpRequestParamsParser.ParseQuery("/site"));
			Assert.Null(HttpRequestParamsParser.ParseQuery("/site?Flag")["Flag"]);
		}

		[Fact]
		public void UrlsAreSplitIntoHostAndPortAndGivenASchemeWhereMissing()
		{
			Assert.Equal("10.0.0.5", UrlHelper.GetHostFromUrl("10.0.0.5:8081"));
			Assert.Equal(8081, UrlHelper.GetPortFromUrl("https://10.0.0.5:8081/path"));
			Assert.Equal(8080, UrlHelper.GetPortFromUrl("http://10.0.0.5"));
			Assert.Equal("10.0.0.5:80", UrlHelper.GetHostAndPortFromUrl("http://10.0.0.5:80"));
			Assert.Equal(NetworkProtocol.Https, UrlHelper.GetNetworkProtocolFromUrl("https://host"));
			Assert.Equal("https://host:18080", UrlHelper.GetWellFormedUrlAddress("https://host:18080/a/b?c=d"));
			Assert.Equal("wss://host:18080", UrlHelper.GetWebSocketUrl("https://host:18080/x"));
			Assert.Equal("rtsp://x", UrlHelper.CreateWellFormedUrl("rtsp://x", NetworkProtocol.Https));
			Assert.Throws<GardalorException>(() => UrlHelper.GetHostAndPortFromUrl(""));
			Assert.Throws<UriFormatException>(() => UrlHelper.GetWellFormedUrlAddress("no url"));
		}

		[Fact]
		public void CameraAddressPartsSkipRtspCredentials()
		{
			const string address = "rtsp://admin:secret@192.168.1.10:554/stream1";
			Assert.Equal("192.168.1.10", UrlHelper.GetAddrPointPart(address, Gardalor.Util.AddrPointPart.IpAddress, null));
			Assert.Equal("554", UrlHelper.GetAddrPointPart(address, Gardalor.Util.AddrPointPart.Port, null));
			Assert.Equal("/stream1", UrlHelper.GetAddrPointPart(address, Gardalor.Util.AddrPointPart.MediaPath, null));
			Assert.Equal("none", UrlHelper.GetAddrPointPart("192.168.1.10", Gardalor.Util.AddrPointPart.Port, "none"));
		}

		[Fact]
		public void UrlPiecesAreCombinedWithSingleSlashes()
		{
			Assert.Equal("http://h/a/b/c", UrlHelper.CombineUrl("http://h/", "/a/", "b\\", "c"));
			Assert.Equal("/x", UrlHelper.CombineUrl("", "/x"));
		}

		[Fact]
		public void ServerUrlsUseHttpsOnlyOnTheSecurePortAndLoopbackCountsAsLocal()
		{
			Assert.Equal("https://10.1.1.1:18080", HttpHelper.BuildUrl(" 10.1.1.1 ", HttpHelper.SecurePort));
			Assert.Equal("http://10.1.1.1:8080", HttpHelper.BuildUrl("10.1.1.1", 8080));
			Assert.Equal("https://host:8080", HttpHelper.BuildUrl(" host ", 8080, NetworkProtocol.Https));
			Assert.True(HttpHelper.IsLocalAddress("http://127.0.0.1:8080"));
			Assert.True(HttpHelper.IsLocalAddress("http://[::1]:8080"));
			Assert.False(HttpHelper.IsLocalAddress("http://10.1.1.1:8080"));
			Assert.Equal("?a+b=1%262", HttpHelper.BuildQueryString(new NameValueCollection { { "a b", "1&2" } }));
			Assert.Equal("", HttpHelper.BuildQueryString(new NameValueCollection()));
		}

		[Fact]
		public void ServerWithoutExternalAddressGetsNoExternalUrl()
		{
			var server = new Gardalor.Config.SecServer();
			server.ServerNetworkInfo.Ip = "10.1.1.1";
			server.ServerNetworkInfo.Port = 8080;
			var urls = server.GetServerUrls(NetworkProtocol.Http);
			Assert.Equal("http://10.1.1.1:8080", urls.LocalUrl);
			Assert.Equal("", urls.ExternalUrl);
		}

		[Fact]
		public void AddressIsBlockedAfterMoreThanTwentyBadRequestsInThreeSeconds()
		{
			var guard = new FloodGuard();
			for (int i = 0; i < 20; i++)
				guard.SetValue("10.0.0.9", "bad request");
			Assert.False(guard.HasValue("10.0.0.9"));
			guard.SetValue("10.0.0.9", "bad request");
			Assert.True(guard.HasValue("10.0.0.9"));
			Assert.False(guard.HasValue("10.0.0.10"));
		}
	}
}
