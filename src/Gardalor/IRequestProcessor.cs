/*
 * Contract for an object that handles server requests: it checks a request, processes it, accepts
 * parameters and an anti-flooder, and can be disposed.
 */
using System;

namespace Gardalor
{
    public interface IRequestProcessor : IDisposable
    {
        string ClientIp { get; }

        GisLogging.ActivityLogger Logger { get; set; }

        void ProcessRequest(ActiveDirectoryAuthentication.ServerRequest request);

        /// <summary>
        /// Reports a validation failure by returning an Exception rather than throwing one.
        /// </summary>
        Exception ValidateRequest(ActiveDirectoryAuthentication.ServerRequest request);

        void SetParameters(IRequestProcessorParams parameters);

        void SetAntiFlooder(ActiveDirectoryAuthentication.AntiFlooder antiFlooder);
    }
}
