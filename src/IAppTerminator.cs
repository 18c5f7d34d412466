/*
 * Service that ends the application, with optional reason text (empty by default) and an exit
 * code.
 */
using Gardalor;

public interface IAppTerminator : IService {
	void Terminate(string reason = "");
	void Terminate(int exitCode, string reason = "");
}
