/*
 * Returns the common configuration for a caller identified by an auth token.
 */
using Gardalor.Config;

public interface IConfigProvider
{
    CommonConfig GetCommonConfig(AuthToken auth);
}
