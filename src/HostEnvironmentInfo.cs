using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// The facts of the host this process runs on and its named OS objects, as ServiceFactoryHub hands
/// them out. Names and paths are read once and again on each RefreshEnvironment.
/// </summary>
internal class HostEnvironmentInfo : IEnvironmentInfo
{
	private string _hostName;
	private string _userName;
	private string _machineId;

	public HostEnvironmentInfo()
	{
		RefreshEnvironment();
	}

	public string InstallPath => AppEnvironment.ExecutableDirectory;

	public string ProductName => AppEnvironment.ProductName;

	public string DataPath => MacroscopPaths.ServerDataPath;

	public string LogPath => LogHost.LogDirectory;

	public string TempPath => Path.GetTempPath();

	public string MachineId => _machineId;

	public string GetHostName() => _hostName;

	public string GetUserName() => _userName;

	public bool IsPortAvailable(int port)
	{
		var listener = new TcpListener(IPAddress.Any, port);
		try
		{
			listener.Start();
			return true;
		}
		catch (SocketException)
		{
			return false;
		}
		finally
		{
			listener.Stop();
		}
	}

	public Mutex OpenMutex(string name, out bool createdNew) => new Mutex(false, name, out createdNew);

	public Mutex CreateMutex(string name) => new Mutex(false, name);

	public EventWaitHandle OpenEventWaitHandle(string name, bool initialState) =>
		new EventWaitHandle(initialState, EventResetMode.ManualReset, name);

	public MemoryMappedFile OpenMemoryMappedFile(string name, int capacity) => MemoryMappedFile.CreateOrOpen(name, capacity);

	public ProcessStartInfo CreateProcessStartInfo(string fileName, string arguments) =>
		new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, WorkingDirectory = InstallPath };

	public void RefreshEnvironment()
	{
		_hostName = Dns.GetHostName();
		_userName = Environment.UserName;
		_machineId = Environment.MachineName;
	}

	public string BuildTextOfHostConfiguration()
	{
		var text = new StringBuilder("Host configuration:");
		text.AppendLine().Append("  Host: ").Append(_hostName).Append(", user: ").Append(_userName);
		text.AppendLine().Append("  OS: ").Append(Environment.OSVersion).Append(Environment.Is64BitOperatingSystem ? ", 64-bit" : ", 32-bit");
		text.AppendLine().Append("  Runtime: ").Append(Type.GetType("Mono.Runtime") != null ? "Mono " : ".NET ").Append(Environment.Version);
		text.AppendLine().Append("  Processors: ").Append(Environment.ProcessorCount);
		text.AppendLine().Append("  Install path: ").Append(InstallPath);
		text.AppendLine().Append("  Data path: ").Append(DataPath);
		text.AppendLine().Append("  Log path: ").Append(LogPath);
		return text.ToString();
	}

	/// <summary>
	/// The width and height of each screen; none on a host without a display.
	/// </summary>
	public IEnumerable<double[]> GetDataPoints()
	{
		try
		{
			return Screen.AllScreens.Select(screen => new double[] { screen.Bounds.Width, screen.Bounds.Height }).ToList();
		}
		catch (Exception)
		{
			return new List<double[]>();
		}
	}
}
