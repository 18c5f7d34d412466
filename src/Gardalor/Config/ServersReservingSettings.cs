/*
 * Serializable server-reserving settings holding one switch, email notification, which defaults to
 * false.
 */
using System;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class ServersReservingSettings
    {
        private bool _isEmailNotificationEnabled;

        public bool IsEmailNotificationEnabled
        {
            get { return _isEmailNotificationEnabled; }
            set { _isEmailNotificationEnabled = value; }
        }
    }
}
