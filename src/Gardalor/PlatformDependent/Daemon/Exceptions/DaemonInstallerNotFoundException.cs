/*
 * Raised when the entry assembly has no concrete Installer subclass marked RunInstaller(true); it
 * carries only the standard exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.PlatformDependent.Daemon.Exceptions
{
    [Serializable]
    internal class DaemonInstallerNotFoundException : Exception
    {
        public DaemonInstallerNotFoundException()
        {
        }

        public DaemonInstallerNotFoundException(string message)
            : base(message)
        {
        }

        public DaemonInstallerNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the Serializable attribute.
        /// </summary>
        protected DaemonInstallerNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
