using System;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Самодиагностическая проблема, передаваемая обработчикам событий о проблемах.
/// </summary>
public class IssueEventArgs
{
    /// <summary>
    /// New issues are Actual, stamped with the current UTC time, raised by the current executable and
    /// carry an empty value; object initializers may overwrite any of them.
    /// </summary>
    public IssueEventArgs(IssueCode code)
    {
        Code = code;
        DateTime = DateTime.UtcNow;
        Status = IssueStatus.Actual;
        Initiator = AppEnvironment.ExecutableName;
        Value = string.Empty;
    }

    /// <summary>
    /// Код проблемы.
    /// </summary>
    public IssueCode Code { get; set; }

    /// <summary>
    /// Статус проблемы.
    /// </summary>
    public IssueStatus Status { get; set; }

    /// <summary>
    /// Дата и время обнаружения проблемы (UTC).
    /// </summary>
    public DateTime DateTime { get; set; }

    /// <summary>
    /// Источник проблемы: однозначно определяет обнаруживший её компонент или устройство.
    /// </summary>
    public string Initiator { get; set; }

    /// <summary>
    /// Информация о проблеме, только для вывода.
    /// </summary>
    public string Value { get; set; }
}
