/*
 * Chooses between the normal and reserve server URLs for a proxy connection. It switches to the
 * reserve set after two failures and back after one.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class ReservingServerSelector
{
    protected volatile bool IsReserved;
    private readonly ServerUrls _reservingServerUrls;
    private int _getUsedServerUrlsCounter;

    public ReservingServerSelector(ConnectionParameters connectionParameters)
    {
        var conParams = connectionParameters as ProxyConnectionParameters;
        if (conParams != null)
        {
            // Stays null when the parameters are not ProxyConnectionParameters, so
            // GetActiveServerUrls then returns null while reserved.
            _reservingServerUrls = conParams.ReservingServerUrls.IsUrlsNullOrEmpty() ? ServerUrls.Empty : conParams.ReservingServerUrls;
        }

    }

    public void ToggleReservation()
    {

        // Example: starting unreserved, the first call raises the counter to 1 and returns. The
        // second call reaches 2, resets the counter and switches to reserve. The next call
        // switches back at once, because the increment is skipped while reserved.
        if (!IsReserved && ++_getUsedServerUrlsCounter < 2)
        {
            return;
        }

        _getUsedServerUrlsCounter = 0;
        IsReserved = !IsReserved;
    }

    public ServerUrls GetActiveServerUrls()
    {
        // The non-reserved choice is the static _serverUrls field, which holds ServerUrls.Empty.
        var result = _serverUrls;

        if (IsReserved)
        {
            result = _reservingServerUrls;
        }

        return result;
    }

    private static readonly ServerUrls _serverUrls = ServerUrls.Empty;
}
