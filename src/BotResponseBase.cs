/*
 * Holds a bot response's result status, which is set by the constructor and can be changed only by
 * derived classes.
 */
using Gardalor.MessengerBotIntegration.Responses;

public class BotResponseBase
{
    private ResultStatus _status;

    public BotResponseBase(ResultStatus status)
    {
        Status = status;
    }
    
    public ResultStatus Status 
    {
        get => _status;
        protected set => _status = value;
    }
}
