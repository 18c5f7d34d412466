/// <summary>
/// Converts a node tree plus a receiver factory into another frames receiver factory.
/// </summary>
public interface IConverter
{
	IFramesReceiverFactory Convert(INodeTree nodeTree, IFramesReceiverFactory receiverFactory);
}
