/*
 * Carries an authorization outcome: its status and the user it concerns.
 */
using Gardalor;
using Gardalor.Config;

public class AuthorizationResult
{
    public AuthStatus Status { get; set; }

    public User User { get; set; }
}
