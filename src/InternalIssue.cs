using System;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Информация о самодиагностической проблеме.
/// </summary>
public class InternalIssue
{
    private IssueCode _issueCode;
    private IssueStatus _status;
    private DateTime _dateTime;
    private string _initiator;
    private string _data;
    private Guid _guid;

    /// <summary>
    /// Конструктор. Инициализирует информацию. Устанавливает поля <see cref="DateTime"/> и статус обнаруженной проблемы. 
    /// </summary>
    /// <param name="code">Код проблемы. Если представляет собой каталогизированную проблему, то уникальное целочисленное значение, 
    ///  если произвольный тест - значение <see cref="Gardalor.SelfDiagnostics.Issues.IssueCode.Undeclared"/> </param>        
    public InternalIssue(IssueCode code)
    {
        // The constructor sets every field: Actual status, UTC time, current executable as
        // initiator, empty data and an empty GUID. Object initializers after it may overwrite any
        // of them.
        IssueCode = code;
        DateTime = DateTime.UtcNow;
        Status = IssueStatus.Actual;
        Initiator = AppEnvironment.ExecutableName;
        Data = string.Empty;
        // Guid.Empty means no specific connection point has been assigned.
        Guid = Guid.Empty;
    }

    /// <summary>
    /// Код проблемы. Если представляет собой каталогизированную проблему, то уникальное целочисленное значение, 
    /// если произвольный тест - значение <see cref="Gardalor.SelfDiagnostics.Issues.IssueCode.Undeclared"/>
    /// </summary>        
    public IssueCode IssueCode
    {
        get { return _issueCode; }
        set { _issueCode = value; }
    }

    /// <summary>
    /// Статус проблемы.
    /// </summary>               
    public IssueStatus Status
    {
        get { return _status; }
        set { _status = value; }
    }

    /// <summary>
    /// Дата и время обнаружения проблемы.
    /// </summary>                
    public DateTime DateTime
    {
        get { return _dateTime; }
        set { _dateTime = value; }
    }

    /// <summary>
    /// Источник проблемы. Способ однозначной идентификации обнаружившего проблему компонента.
    /// </summary>        
    public string Initiator
    {
        get { return _initiator; }
        set { _initiator = value; }
    }

    /// <summary>
    /// Информация о проблеме. Разбора не имеет, только для информации.
    /// </summary>        
    public string Data
    {
        get { return _data; }
        set { _data = value; }
    }

    /// <summary>
    /// GUID точки подключения для которой была черная обнаружена проблема.
    /// Используется для случаев, когда в одной точке подключения возникла черная проблема, а 
    /// в другой возникла нечерная проблема - нужно разобраться, к какой именно точке применять
    /// вывод об отсутствии черной проблемы (сброс черной лампочки)
    /// </summary>
    public Guid Guid
    {
        // Lets a resolved non-critical issue on one connection point avoid clearing a critical
        // issue that belongs to another.
        get { return _guid; }
        set { _guid = value; }
    }

    /// <summary>
    /// Является ли проблема черной (критический сбой). 
    /// </summary>
    public bool IsCritical
    {
        // Only ArchiveHasBadStatus counts as critical; every other code, including a new one, is
        // non-critical until added here.
        get { return IssueCode == IssueCode.ArchiveHasBadStatus; }
    }
}
