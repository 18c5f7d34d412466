/*
 * A GardalorException that can be built only from a message string.
 */
using Gardalor;

public class EmbeddedCloudException : GardalorException
{
    public EmbeddedCloudException(string message)
        : base(message)
    {
    }
}
