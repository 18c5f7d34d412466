/*
 * Serializable type with no members, so an instance carries no data.
 */
using System;

namespace Gardalor.ClientServer.WebSockets
{
    [System.Serializable, GardalorSerializable]
    public class SuccessParams
    {
    }
}
