public interface IErrorMessageProvider : Gardalor.IService
{
	bool TryGetErrorMessage(out string message);
}
