/*
 * Config correction that deletes union users when the system edition is ML or LS.
 */
namespace ActiveDirectoryAuthentication
{
    using System.Linq;

    using Gardalor.Config;

    internal class UnionUsersRemoval : IConfigCorrection
    {
        public bool AppliesTo(CommonConfig config)
        {
            bool hasUnionUsers = config.Users.Any(x => x.IsUnionUser);
            SystemEditions systemEdition = config.SystemEdition;
            // Uses the non-short-circuit &, so both checks are always evaluated; the correction
            // applies only when the edition is ML or LS and at least one union user exists.
            return (systemEdition == SystemEditions.ML || systemEdition == SystemEditions.LS) & hasUnionUsers;
        }

        public void Apply(CommonConfig config)
        {
            foreach (User item in config.Users.Where(x => x.IsUnionUser))
            {
                config.RemoveUser(item);
            }
        }
    }
}
