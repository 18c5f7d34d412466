/*
 * Declares the exceptions a configuration provider raises, each carrying only a message and adding
 * no state of its own. Most derive from ConfigProviderException, so one catch of that type handles
 * them. ConfigProviderProductTypeException derives from ApplicationException instead and escapes
 * such a catch. ConfigProviderSslServConnException sits under ConfigProviderServConnException, so
 * a catch for the latter also receives it. Every type supplies the protected (SerializationInfo,
 * StreamingContext) constructor, which serialization calls to rebuild the exception; it forwards
 * to the base so the message is restored.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Root of the hierarchy: catching it covers every type below except
    /// ConfigProviderProductTypeException.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderException : ApplicationException
    {
        public ConfigProviderException(string message) : base(message)
        {
        }

        /// <summary>
        /// Protected so derived types can chain to it from their own serialization constructors.
        /// </summary>
        protected ConfigProviderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A sibling of ConfigProviderException, not a child, so a handler for that base lets this
    /// through; catch it separately or catch ApplicationException.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderProductTypeException : ApplicationException
    {
        public ConfigProviderProductTypeException(string message) : base(message)
        {
        }

        protected ConfigProviderProductTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Adds nothing to the base, so the type alone tells handlers which case occurred, since the
    /// message is free text.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderLocalHostException : ConfigProviderException
    {
        public ConfigProviderLocalHostException(string message) : base(message)
        {
        }

        protected ConfigProviderLocalHostException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Handlers tell this apart from its siblings by catch clause or type check, not by reading the
    /// message.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderIncorrectConfigException : ConfigProviderException
    {
        public ConfigProviderIncorrectConfigException(string message) : base(message)
        {
        }

        protected ConfigProviderIncorrectConfigException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has no extra fields, so any detail the thrower wants to pass must go in the message string.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderLicenceException : ConfigProviderException
    {
        public ConfigProviderLicenceException(string message) : base(message)
        {
        }

        protected ConfigProviderLicenceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Like the other leaf types, it has one message constructor and the serialization constructor.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderStorageCorruptedException : ConfigProviderException
    {
        public ConfigProviderStorageCorruptedException(string message) : base(message)
        {
        }

        protected ConfigProviderStorageCorruptedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Derives directly from ConfigProviderException; nothing else inherits from it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderDemoSaveException : ConfigProviderException
    {
        public ConfigProviderDemoSaveException(string message) : base(message)
        {
        }

        protected ConfigProviderDemoSaveException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A handler for ConfigProviderException also receives this type.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderSaveConfigurationException : ConfigProviderException
    {
        public ConfigProviderSaveConfigurationException(string message) : base(message)
        {
        }

        protected ConfigProviderSaveConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The same shape as its siblings: a message in, nothing added.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderNullableException : ConfigProviderException
    {
        public ConfigProviderNullableException(string message) : base(message)
        {
        }

        protected ConfigProviderNullableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Parent of ConfigProviderSslServConnException; put a catch for the SSL type first if it needs
    /// separate handling.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderServConnException : ConfigProviderException
    {
        public ConfigProviderServConnException(string message) : base(message)
        {
        }

        protected ConfigProviderServConnException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Two levels below ConfigProviderException; its serialization constructor chains through
    /// ConfigProviderServConnException to the root.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderSslServConnException : ConfigProviderServConnException
    {
        public ConfigProviderSslServConnException(string message) : base(message)
        {
        }

        protected ConfigProviderSslServConnException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A direct child of the root with no added state.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderAlrExistException : ConfigProviderException
    {
        public ConfigProviderAlrExistException(string message) : base(message)
        {
        }

        protected ConfigProviderAlrExistException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Carries no port value itself; only the message can describe it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderWrongPortException : ConfigProviderException
    {
        public ConfigProviderWrongPortException(string message) : base(message)
        {
        }

        protected ConfigProviderWrongPortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Caught by any handler for ConfigProviderException.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderAuthException : ConfigProviderException
    {
        public ConfigProviderAuthException(string message) : base(message)
        {
        }

        protected ConfigProviderAuthException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Differs from the base only by its type.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderNoRigthsToConfigureException : ConfigProviderException
    {
        public ConfigProviderNoRigthsToConfigureException(string message) : base(message)
        {
        }

        protected ConfigProviderNoRigthsToConfigureException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Carries no port value; any detail must go in the message.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderStoragePortException : ConfigProviderException
    {
        public ConfigProviderStoragePortException(string message) : base(message)
        {
        }

        protected ConfigProviderStoragePortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A leaf type with no subclasses here.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderRemovingMainServerException : ConfigProviderException
    {
        public ConfigProviderRemovingMainServerException(string message) : base(message)
        {
        }

        protected ConfigProviderRemovingMainServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Carries a message and nothing else.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderUserBlockedException : ConfigProviderException
    {
        public ConfigProviderUserBlockedException(string message) : base(message)
        {
        }

        protected ConfigProviderUserBlockedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The last leaf type, shaped like the rest.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigProviderConnectionsLimitReachedException : ConfigProviderException
    {
        public ConfigProviderConnectionsLimitReachedException(string message) : base(message)
        {
        }

        protected ConfigProviderConnectionsLimitReachedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
