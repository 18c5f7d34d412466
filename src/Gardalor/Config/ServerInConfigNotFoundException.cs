/*
 * Exception whose message names the Guid of a server the system could not find.
 */
using System;
using System.Security.Permissions;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class ServerInConfigNotFoundException : GardalorException
    {
        public ServerInConfigNotFoundException(Guid id)
            : base($"Server {id} not found in the system.")
        {
        }
    }
}
