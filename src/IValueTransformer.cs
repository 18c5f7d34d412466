/*
 * Maps one server connection to another.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IValueTransformer
{
    ServerConnection Transform(ServerConnection connection);
}
#pragma warning restore 1591
