using Gardalor;
using Gardalor.ServerUpdate;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IServerUpdateInfoProvider : IService
{
	/// <summary>
	/// Same signature as IServerUpdateService.GetUpdateInfo, also returning ServerUpdateInfo.
	/// </summary>
	ServerUpdateInfo GetUpdateInfo();
}
