/*
 * Configuration exception with a fixed message, thrown by ChannelsConfigReader's Config property
 * when the reader has no config.
 */
using System;
using System.Security.Permissions;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class CommonConfigNotFoundException : CommonConfigException
    {
        public CommonConfigNotFoundException() : base("The configuration is not specified.")
        {
        }
    }
}
