/// <summary>
/// Holds a ResultStatus given at construction; its setter is protected, so only this class and
/// derived classes can change it.
/// </summary>
public class ResultStatusHolder
{
    private Gardalor.MessengerBotIntegration.Responses.ResultStatus _status;

    public ResultStatusHolder(Gardalor.MessengerBotIntegration.Responses.ResultStatus status)
    {
        Status = status;
    }

    public Gardalor.MessengerBotIntegration.Responses.ResultStatus Status
    {
        get { return _status; }
        protected set { _status = value; }
    }
}
