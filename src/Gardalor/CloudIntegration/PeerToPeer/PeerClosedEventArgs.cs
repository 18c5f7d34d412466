using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
	/// <summary>
	/// Данные события закрытия соединения с пиром: код, с которым оно закрыто.
	/// </summary>
	public class PeerClosedEventArgs : EventArgs
	{
		public PeerClosedEventArgs(PeerCloseStatusCode statusCode)
		{
			StatusCode = statusCode;
		}

		public PeerCloseStatusCode StatusCode { get; private set; }
	}
}
