#region


#endregion

public interface ILogSink
{
    string Name { get; }

    /// <summary>Выводит синхронное информационное сообщение</summary>
    /// <remarks>Содержит внутреннюю обработку исключений</remarks>
    void LogInfo(object data);
}
