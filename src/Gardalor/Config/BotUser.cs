/*
 * Serializable bot user record: name, email, two Guid tokens and the messenger entries with their
 * type and state.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class BotUser
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public Guid GroupToken { get; set; }

        public Guid Token { get; set; }

        public List<MessengerItem> Messengers { get; set; }
    }
}
