/*
 * Server address, port, protocol, login and password for a launch; UnionLaunchOptionsParser fills
 * it from JSON.
 */
using System;
using Gardalor.Network;

namespace Gardalor.CommandLineArguments
{
    [Serializable]
    internal class UnionLaunchOptions
    {
        public string ServerIp { get; set; }
        public int ServerPort { get; set; }
        public NetworkProtocol NetworkProtocol { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
