/// <summary>
/// Holds the user a request runs for; IRequestProcessor2.SetParameters hands it to a processor.
/// </summary>
public interface IUserHolder
{
    Gardalor.Config.User User { get; set; }
}
