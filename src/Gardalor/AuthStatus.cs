/*
 * Outcomes of an authentication attempt; Success is the zero value.
 */
namespace Gardalor {
    public enum AuthStatus {
        Success,
        AuthorizationFailed,
        UserBlocked,
        LimitConnectionsIsReached,
        AdAuthorizationFailed
    }
}
