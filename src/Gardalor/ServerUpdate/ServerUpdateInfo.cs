using System;

namespace Gardalor.ServerUpdate
{
    /// <summary>
    /// What a server reports about its update when asked with GetServerUpdateInfoRequest. No
    /// code reads its contents yet.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerUpdateInfo
    {
    }
}
