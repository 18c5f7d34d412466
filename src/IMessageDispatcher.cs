// ReSharper disable once CheckNamespace
public interface IMessageDispatcher
{
	/// <summary>
	/// The overload is picked at compile time from the static type of the message.
	/// </summary>
	void Dispatch(LegacyConfigItem message);

	void Dispatch(IMessageVariantB message);

	void Dispatch(IMessageVariantC message);
}
