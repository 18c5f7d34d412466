using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.ClientServer.WebSockets;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ExternalSystemSync;
using Gardalor.NewArchive;
using Gardalor.PlatformInvoke.FFmpeg;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Security;

public interface ITimeMarkService
{
	void SetMarkTime(DateTime time);

	void SetMarkLabel(string label);
}
