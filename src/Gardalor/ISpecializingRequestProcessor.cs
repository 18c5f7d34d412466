/*
 * Processor for one request context type, with a method that validates a request and returns an
 * Exception object for it.
 */
namespace Gardalor
{
    using System;

    public interface ISpecializingRequestProcessor<in TRequestType> : IDisposable, IRequestProcessor where TRequestType : IRequestContext
    {
        void ProcessRequest(TRequestType request);
        Exception ValidateRequest(TRequestType request);
    }
}
