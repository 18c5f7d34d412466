using System;

namespace Gardalor.Rest.Exceptions
{
    /// <summary>
    /// A REST request for something the server does not serve (HttpProxySender throws it for an
    /// HTTP method it does not forward).
    /// </summary>
    public class RestNotFoundException : Exception
    {
        public RestNotFoundException() : base("Not found")
        {
        }
    }
}
