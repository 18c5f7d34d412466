/// <summary>
/// Callback type that takes one IChannelStateHolder and returns nothing.
/// </summary>
public delegate void CoreEventHandler(IChannelStateHolder coreEventModel);
