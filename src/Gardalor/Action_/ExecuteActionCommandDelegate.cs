using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Делегат, который передается экшенам для выполнения команд
    /// </summary>
    public delegate void ExecuteActionCommandDelegate(ChannelCommand channelCommand);
}
