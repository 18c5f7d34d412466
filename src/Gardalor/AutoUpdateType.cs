/*
 * Says whether an automatic update targets the server or the client.
 */
namespace Gardalor {
    public enum AutoUpdateType {
        Server_Update,
        Client_update,
    }
}
