/*
 * Contract returning the common configuration for a given authentication context.
 */
using Gardalor.Config;

public interface ICommonConfigProvider
{
	CommonConfig GetCommonConfig(IAuthenticationContext auth);
}
