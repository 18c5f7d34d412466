/*
 * Plugin session exposing connection info, user name and session id, through which core events are
 * sent.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IPluginSession
{
    ClientConnectionInfo ConnectionInfo { get; }

    void SendEvent(CoreEvent ev);
    string UserName { get; }
    
    #region eventsrouter
    System.Guid SessionId { get; }
    #endregion
}
