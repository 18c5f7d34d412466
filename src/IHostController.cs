public interface IHostController {
    void Configure(System.String host, System.String settings);
    void Start();
    void Stop();
    void Connect(System.String address);
}
