using System;

using Gardalor;

namespace ActiveDirectoryAuthentication
{
    /// <summary> Provides request processors for server requests.</summary>
    public class RequestProcessorProvider : IRequestProcessorProvider
    {
        /// <summary> Request handler for the request from the Gardalor application server. </summary>
        public Gardalor.IRequestProcessor ResolveRequestProcessor<THttpRequest>(THttpRequest requestHandler) where THttpRequest : IServerRequest
        {
            // Returns the located processor without setting parameters, unlike
            // GetRequestProcessor.
            return this.requestProcessorLocator.GetRequestProcessor(requestHandler);
        }

        /// <summary> Request handler for the request from the Gardalor application server. </summary>
        public Gardalor.IRequestProcessor GetRequestProcessor<THttpRequest>(THttpRequest request, IRequestProcessorParams processorParams)
            where THttpRequest : IServerRequest
        {
            try
            {
                var requestProcessor = this.requestProcessorLocator.GetRequestProcessor(request);
                // The parameters are applied before the processor is returned, so callers receive
                // it already configured.
                requestProcessor.SetParameters(processorParams);
                return requestProcessor;
            }
            catch (System.Exception e)
            {
                ErrorLogger.LogError(e, string.Format("Error receiving handler for request '{0}'",
                                                        typeof(THttpRequest)));
                // Rethrown after logging so the caller still receives the original exception.
                throw;
            }
        }

        /// <summary> Constructor. </summary>
        /// <param name = "requestProcessorLocator"> request processor locator. </param>
        public RequestProcessorProvider(Gardalor.IRequestProcessorLocator requestProcessorLocator)
        {
            if (requestProcessorLocator == null)
            {
                throw new ArgumentNullException("requestProcessorLocator");
            }

            this.requestProcessorLocator = requestProcessorLocator;
        }

        private readonly Gardalor.IRequestProcessorLocator requestProcessorLocator;
    }
}
