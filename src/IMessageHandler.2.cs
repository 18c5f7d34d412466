/// <summary>
/// Receives one _waudINfbCv9jd6DminptpW0LKLeb message per call.
/// </summary>
public interface IMessageHandler
{
	void HandleMessage(_waudINfbCv9jd6DminptpW0LKLeb message);
}
