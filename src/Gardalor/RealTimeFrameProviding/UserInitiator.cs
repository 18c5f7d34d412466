using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event caused by a user (CurrentInitiatorHolder): the user's id, the IP and host name of
    /// the client and the client's number. The archive saves the three fields in their order.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("267DFDC3-9478-4DEC-8D31-99CD757C5D20")]
    public class UserInitiator : EventInitiator
    {
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        public string Ip;

        [EventFieldSaveableOrScenariesUsable(1, false, true)]
        public string HostName;

        [EventFieldSaveableOrScenariesUsable(2, false, true)]
        public int ClientNumber;

        public UserInitiator(Guid userId, string ip, string hostName, int clientNumber)
        {
            EventInitiatorType = EventInitiatorTypes.User;
            EventInitiatorId = userId;
            Ip = ip;
            HostName = hostName;
            ClientNumber = clientNumber;
        }
    }
}
