using System.Linq;

namespace Gardalor.ClientServer.WebSockets
{
	/// <summary>
	/// Mirrors the standard WebSocket close codes from 1000 to 1011, with 1004 and 1006 left out,
	/// and adds the application code 4000. 4000 lies in the 4000–4999 range that WebSocket reserves
	/// for private use.
	/// </summary>
	public enum WebSocketCloseStatusExtension
	{
		//
		// Сводка:
		//     The equivalent of (HTTP) status code 200.
		NormalClosure = 1000,
		//
		// Сводка:
		//     There was an endpoint error.
		EndpointUnavailable = 1001,
		//
		// Сводка:
		//     There was a protocol error.
		ProtocolError = 1002,
		//
		// Сводка:
		//     A datagram was received that is invalid because of its message type.
		InvalidMessageType = 1003,
		//
		// Сводка:
		//     No close status code was specified by the endpoint.
		Empty = 1005,
		//
		// Сводка:
		//     An endpoint received data that is not consistent with the type of the message
		//     that it received earlier.
		InvalidPayloadData = 1007,
		//
		// Сводка:
		//     An endpoint received a message that violates its policy.
		PolicyViolation = 1008,
		//
		// Сводка:
		//     An endpoint received a message that is too big for processing.
		MessageTooBig = 1009,
		//
		// Сводка:
		//     The client expected an extension from the server.
		MandatoryExtension = 1010,
		//
		// Сводка:
		//     The server encountered an unexpected condition that stopped it from performing
		//     the request it received from the client.
		InternalServerError = 1011,

		/// <summary>
		/// Application-specific close code telling the peer that its authorization data changed.
		/// </summary>
		AuthDataChanged = 4000
	}
}
