/*
 * Returns the CommonConfig for a caller described by a ConfigAuthContext.
 */
using System.ServiceModel;
using Gardalor.Config;

public interface ICommonConfigProvider
{
    CommonConfig GetCommonConfig( ConfigAuthContext auth );
}
