/// <summary>
/// Answers whether a given permission or policy rule is allowed.
/// </summary>
public interface IAccessPolicy
{
    bool IsAllowed(IPermission permission);

    bool IsAllowed(IPolicyRule rule);
}
