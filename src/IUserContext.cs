/*
 * Exposes a User from the config namespace that callers can read and replace.
 */
using Gardalor.Config;

public interface IUserContext
{
    User User { get; set; }
}
