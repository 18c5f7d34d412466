namespace Gardalor.Config
{
    /// <summary>
    /// Where and as whom plugins connect to the archive's database (IPluginsConfigReader.GetDatabaseConfig).
    /// </summary>
    public class DatabaseConfig
    {
        public DatabaseConfig(string ip, int port, string user, string password)
        {
            Ip = ip;
            Port = port;
            User = user;
            Password = password;
        }

        public string Ip { get; private set; }

        public int Port { get; private set; }

        public string User { get; private set; }

        public string Password { get; private set; }
    }
}
