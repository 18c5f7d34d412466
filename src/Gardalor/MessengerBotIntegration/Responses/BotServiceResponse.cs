/*
 * Adds typed data to a bot response status; Data can be set only in the constructor because its
 * setter is private.
 */
using Gardalor.MessengerBotIntegration.Responses;

namespace Gardalor.MessengerBotIntegration.Responses
{
    public class BotServiceResponse<T> : BotResponseBase
    {
        public BotServiceResponse(ResultStatus status, T data) : base(status)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
