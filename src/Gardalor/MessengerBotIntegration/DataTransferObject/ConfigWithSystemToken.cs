/*
 * Pairs a messenger configuration with a system token and a user id so they can be transferred as
 * one object.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigWithSystemToken
    {
        public Guid SystemToken { get; set; }
        public string UserId { get; set; }
        public MessengerCommonConfig Config { get; set; }
    }
}
