/*
 * Holds a settable User.
 */
#region

using Gardalor.Config;

#endregion

public interface IUserContext
{
    User User { get; set; }
}
