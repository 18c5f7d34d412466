/*
 * Body, subject and recipient address of one email, all plain strings with no checks.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class EmailParameters
    {
        public string Body { get; set; }
        
        public string Subject { get; set; }
        
        public string AdressTo { get; set; }
    }
}
