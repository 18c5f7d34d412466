/*
 * Answers whether a permission grant or a permission request is allowed.
 */
using Gardalor.Analysis.Behaviour;

public interface IPermissionChecker
{
    bool IsAllowed(PermissionGrant grant);
    bool IsAllowed(PermissionRequest request);
}
