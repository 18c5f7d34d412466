using Gardalor;
using Gardalor.IpDevices.Registration;

/// <summary>
/// Plugins are registered by type, and descriptors by an assembly reference.
/// </summary>
public interface IPluginHost : IService
{
    void RegisterPlugin<T>() where T : IPlugin;
    void RegisterDescriptor(AssemblyReference type2Id);

    /// <summary>
    /// A device plugin's device type, and then the stream formats it delivers.
    /// </summary>
    void RegisterDevType(DevType_RegInfo regInfo);
    void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo);
}
