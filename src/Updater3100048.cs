/*
 * Config update step that removes every union user when the system edition is ML or LS.
 */
using System.Linq;
using Gardalor.Config;
// ReSharper disable once CheckNamespace
internal class Updater3100048 : IConfigUpdater2
{
    #region Implementation of IConfigUpdater2

    public bool NeedToUpdate(CommonConfig config)
    {
        // Both conditions must hold: a config with no union users reports that no update is
        // needed, even on ML or LS.
        var hasUnionUser = config.Users.Any(user => user.IsUnionUser);
        return (config.SystemEdition == SystemEditions.ML || config.SystemEdition == SystemEditions.LS) && hasUnionUser;
    }

    public void Update(CommonConfig config)
    {
        foreach (var user in config.Users.Where(user => user.IsUnionUser))
        {
            config.RemoveUser(user);
        }
    }

    #endregion
}
