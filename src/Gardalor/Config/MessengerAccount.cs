/*
 * Serializable messenger account record: login, password hash, public flag, account text, user
 * token and messenger type as a string.
 */
using System;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class MessengerAccount
    {
        public string Login { get; set; }

        public string PassHash { get; set; }

        public bool IsPublic { get; set; }

        public string Account { get; set; }

        public Guid UserToken { get; set; }

        public string MessengerType { get; set; }
    }
}
