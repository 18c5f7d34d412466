public interface IMessageReceiver {
    void HandleMessage(System.String message);
}
