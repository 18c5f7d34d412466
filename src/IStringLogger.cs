public interface IStringLogger
{
    void Log(string message);
}
