/*
 * Exception type for a failed login or password check, carrying only the standard message and
 * inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
  [Serializable]
  [GardalorSerializable]
  public class IncorrectLoginOrPasswordException : GardalorException
  {
    public IncorrectLoginOrPasswordException()
    {
    }

    public IncorrectLoginOrPasswordException(string message)
      : base(message)
    {
    }

    public IncorrectLoginOrPasswordException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Serialization constructor that rebuilds the exception from stored state when it is
    /// deserialized.
    /// </summary>
    protected IncorrectLoginOrPasswordException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
