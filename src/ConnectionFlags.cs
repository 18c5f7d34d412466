/*
 * Internal struct holding two public boolean connection flags, both false by default.
 */
#pragma warning disable 1591
#pragma warning disable 1591
internal struct ConnectionFlags
{
    public bool IsSecure;
    public bool IsCompressed;
}
#pragma warning restore 1591
