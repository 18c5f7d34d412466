/*
 * Service that decides whether a CommonConfig needs applying, and applies it through Update.
 */
using Gardalor;
using Gardalor.Config;

public interface IConfigUpdateHandler: IService  {
	bool NeedToUpdate(CommonConfig config);
	void Update(CommonConfig config);
}
