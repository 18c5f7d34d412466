/// <summary>
/// Service that tries to get a token, returning success and passing the token out.
/// </summary>
public interface ITokenProvider : Gardalor.IService
{
	bool TryGetToken(out string token);
}
