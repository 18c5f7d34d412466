/*
 * Defines a chain of archive exceptions: ArchiveException derives from GardalorException,
 * DatabaseException from it, and DatabaseUnavailabileException from that, so catching a base type
 * also catches the narrower ones. Each class has the usual constructor set, including the
 * protected serialization constructor that [Serializable] exceptions need to be rebuilt.
 * NewArchiveEventArgs carries a single message string with an event.
 */
using System;
using System.Runtime.Serialization;

using Gardalor;

namespace Gardalor.Archiving
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveException : GardalorException
    {
        public ArchiveException()
        { }

        public ArchiveException(string message)
            : base(message)
        { }

        public ArchiveException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Used by the runtime serializer to restore the exception; each subclass chains to it.
        /// </summary>
        protected ArchiveException(SerializationInfo info, StreamingContext context)
            : base(info, context) 
        {}
    }

    [Serializable]
    [GardalorSerializable]
    public class DatabaseException : ArchiveException
    {
        public DatabaseException()
        { }

        public DatabaseException(string message)
            : base(message)
        { }

        public DatabaseException(string message, Exception inner)
            : base(message, inner)
        { }

        protected DatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    [GardalorSerializable]
    public class DatabaseUnavailabileException : DatabaseException
    {
        public DatabaseUnavailabileException()
        { }

        public DatabaseUnavailabileException(string message)
            : base(message)
        { }

        public DatabaseUnavailabileException(string message, Exception inner)
            : base(message, inner)
        { }

        protected DatabaseUnavailabileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    [GardalorSerializable]
    public class NewArchiveEventArgs : EventArgs
    {
        public readonly string message;

        public NewArchiveEventArgs(string message)
        {
            this.message = message;
        }
    }
}
