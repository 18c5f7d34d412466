/*
 * Stops another client session: validation finds the session by the request's id, asks it to stop
 * and, in blocking mode, waits for its worker thread, while the processing step does nothing.
 */
using System;
using Localization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Вычислитель запроса на закрытие запроса
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    public class ClosingQueryRequestProcessor : RequestProcessor<ClosingQueryRequest>
    {
        public override string ToString()
        {
            return "ClosingQueryRequestProcessor";
        }

        protected override Exception _ValidateRequestSafe(ClosingQueryRequest request)
        {
            var closingQuery = HttpNetworkServer.GetClientSession(request.RequestId);

            // An unknown id is reported by returning an exception object rather than throwing it.
            if (closingQuery == null)
            {
                return new ServerRequestErrorException(Strings.ServerLib.UnknowClosingRequest);
            }

            closingQuery.RequestStop();

            // JoinThread waits at most 60000 ms, that is 60 seconds. On timeout this method
            // throws, unlike the unknown-id case, which returns its error.
            if (request.UseBlockingMode && !closingQuery.JoinThread(60000))
            {
                throw new TimeoutException("Failed to wait for the completion of the NetworkServerworker stream");
            }
            return null;
        }

        protected override void ProcessRequestInternal(ClosingQueryRequest request)
        {
        }
    }
}
