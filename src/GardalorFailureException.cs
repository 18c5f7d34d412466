/*
 * A GardalorException variant that is built from a message alone.
 */
using Gardalor;

public class GardalorFailureException : GardalorException
{
    public GardalorFailureException(string message) : base(message)
    {
    }
}
