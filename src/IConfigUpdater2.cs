/*
 * Decides whether a common config needs updating and applies the update; callers can check before
 * updating.
 */
using Gardalor.Config;

public interface IConfigUpdater2
{
	bool NeedToUpdate(CommonConfig config);
	void Update(CommonConfig config);
}
