/// <summary>
/// Делегат нового серверного события
/// </summary>
public delegate void NewCoreEventHandler(IChannelStateHolder coreEventModel);
