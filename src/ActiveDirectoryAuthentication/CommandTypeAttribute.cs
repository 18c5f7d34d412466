/*
 * Tags a class with one CommandType, read back through RequestType; it applies only to classes and
 * is not inherited by subclasses.
 */
namespace ActiveDirectoryAuthentication {
    using Gardalor.ClientServer.WebSockets;
    using System;

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandTypeAttribute : Attribute {
        private CommandType requestType;

        public CommandTypeAttribute(CommandType requestType) {
            this.RequestType = requestType;
        }

        public CommandType RequestType {
            get {
                return this.requestType;
            }
            set {
                this.requestType = value;
            }
        }
    }
}
