namespace Gardalor.RealTimeFrameProviding
{
    public delegate void NewChannelEventEventHandler(object sender, NewChannelEventEventArgs e);
}
