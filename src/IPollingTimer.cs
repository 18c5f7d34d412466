using System;

/// <summary> Объект, который умеет выполняться с заданным интервалом. </summary>
public interface IPollingTimer
{
    /// <summary> Активен ли таймер. </summary>
    bool IsEnabled { get; set; }
    /// <summary> Интервал между выполнениями. </summary>
    TimeSpan Interval { get; set; }

    /// <summary> Вызвать работу. </summary>
    void Start();
    /// <summary>
    /// Stops the repeated execution started by Start.
    /// </summary>
    void Stop();
}
