using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gardalor.Upnp;
using Rssdp;
using Xunit;

namespace Gardalor.Tests
{
	public class DiscoveryTests
	{
		const string Description =
			"<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>" +
			"<device><deviceType>urn:schemas-upnp-org:device:MacroscopServer:1</deviceType><friendlyName>Server</friendlyName>" +
			"<modelName>Gardalor</modelName><modelNumber>4.1.2</modelNumber><UDN>uuid:11111111-2222-3333-4444-555555555555</UDN>" +
			"<ServStatus>Running</ServStatus><ServPort>8080</ServPort></device></root>";

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		static DiscoveredSsdpDevice Discovered(string location)
		{
			return new DiscoveredSsdpDevice("uuid:11111111-2222-3333-4444-555555555555::urn:schemas-upnp-org:device:MacroscopServer:1",
				"urn:schemas-upnp-org:device:MacroscopServer:1", new Uri(location), TimeSpan.FromMinutes(30), DateTimeOffset.Now);
		}

		[Fact]
		public void ServerDescriptionIsFetchedFromTheAnnouncedLocation()
		{
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add($"http://127.0.0.1:{port}/");
				listener.Start();
				var serve = Task.Run(() =>
				{
					var context = listener.GetContext();
					var body = Encoding.UTF8.GetBytes(Description);
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				});

				var device = new DeviceInfoGetter().GetAsync(Discovered($"http://127.0.0.1:{port}/description.xml"), TimeSpan.FromSeconds(10)).Result;
				serve.Wait(5000);

				Assert.Equal("Gardalor", device.ModelName);
				Assert.Equal("4.1.2", device.ModelNumber);
				Assert.Equal("8080", device.CustomProperties.First(p => p.Name == "ServPort").Value);
			}
		}

		[Fact]
		public void UnreachableDescriptionGivesNoDeviceAndNoDeviceArgumentThrows()
		{
			var getter = new DeviceInfoGetter();
			Assert.Null(getter.GetAsync(Discovered($"http://127.0.0.1:{FreePort()}/description.xml"), TimeSpan.FromSeconds(5)).Result);
			Assert.ThrowsAsync<ArgumentNullException>(() => getter.GetAsync(null, TimeSpan.FromSeconds(1))).Wait();
		}
	}
}
