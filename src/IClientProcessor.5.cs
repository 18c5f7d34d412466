using System;

/// <summary>
/// Интерфейс задачи для сервера
/// </summary>
public interface IClientProcessor {
    bool IsEnabled { get; }

    Guid Id { get; }

    /// <summary>
    /// Priority and IsExclusive let a runner order processors and keep some from running alongside
    /// others.
    /// </summary>
    int Priority { get; }
    bool IsExclusive { get; }

    /// <summary>
    /// The result is returned as an untyped object, so callers must know what each processor
    /// produces.
    /// </summary>
    object Execute(IClientProcessorExecContext clientProcessorExecContext);
}
