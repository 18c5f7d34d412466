/*
 * User record with an id, name, password hash, blocked flag and the Guid of the user's group.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class UserInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string PassHash { get; set; }
        public bool IsBlocked { get; set; }
        public Guid UserGroup { get; set; }
    }
}
