namespace Gardalor.IpDevices
{
    public delegate void NewRawEventHandler(object sender, NewEventEventArgs e);
}
