/*
 * Receives an integer index through its one method.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IIndexReceiver
{
    void SetIndex(int index);
}
#pragma warning restore 1591
