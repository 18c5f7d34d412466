/*
 * Builds a frames receiver factory from an item collection and another such factory.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IReceiverFactoryProvider
{
    IFramesReceiverFactory CreateReceiverFactory(
        IItemCollection items,
        IFramesReceiverFactory factory);
}
#pragma warning restore 1591
