namespace Gardalor.IpDevices
{
    public delegate void NewRawFrameEventHandler(object sender, NewRawFrameEventArgs e);
}
