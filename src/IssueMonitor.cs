using System;

using Gardalor.SelfDiagnostics.Issues;


// расширение диагностяки
public sealed class IssueMonitor : IssueHandlerBase
{
	private readonly IIssueReporter _reporter;


	public IssueMonitor( IIssueReporter dependedOnExternalSource )
	{
		// A null reporter is rejected here because every member dereferences it. It must also
		// implement IIssueMessenger, or the casts below throw InvalidCastException.
		if( dependedOnExternalSource == null ) { throw new ArgumentNullException( "dependedOnExternalSource" ); }
		_reporter = dependedOnExternalSource;


		// добавляем все виды обрабатываемых диагностикой IssueCode - для единообразного создания сообщений
		_reporter.RegisterIssueCode( IssueCode.ArchiveThinning );
		// Every issue code this monitor forwards is registered before any event subscription, so
		// the reporter builds messages for all of them the same way.
		_reporter.RegisterIssueCode( IssueCode.TotalMemoryOverload );
		_reporter.RegisterIssueCode( IssueCode.TotalCpuOverload );
		_reporter.RegisterIssueCode( IssueCode.ProcessCpuOverload );
		_reporter.RegisterIssueCode( IssueCode.DeviceHasAuthorizationError );
		_reporter.RegisterIssueCode( IssueCode.DeviceConnectionHasBeenLost );
		_reporter.RegisterIssueCode( IssueCode.ArchiveHasBadStatus );


		// (необходимо для синхронизации состояния)
		( (IIssueMessenger)_reporter ).IssueOpened += OnIssueDetected;
		( (IIssueMessenger)_reporter ).IssueUpdated += OnIssueStateChanged;
		( (IIssueMessenger)_reporter ).IssueClosed += OnIssueResolved;
	}


	// | IDisposable |

	public override void Dispose2()
	{
		( (IIssueMessenger)_reporter ).IssueOpened -= OnIssueDetected;
		( (IIssueMessenger)_reporter ).IssueUpdated -= OnIssueStateChanged;
		( (IIssueMessenger)_reporter ).IssueClosed -= OnIssueResolved;
		// The monitor owns the reporter and disposes it, but only after detaching all three
		// handlers, so no event reaches a half-disposed object.
		_reporter.Dispose();

		// Base teardown runs last, once the reporter can no longer call back into this object.
		base.Dispose2();
	}

	/// <summary>
	/// Changes go to the reporter first, then to the base class. The reporter's events call
	/// base.OnIssueChanged directly, not this override, so a change never loops back to the
	/// reporter.
	/// </summary>
	public override void OnIssueChanged( IssueCode code, string objectName, IssueStatus newState )
	{
		( (IIssueMessenger)_reporter ).ReportIssue( code, objectName, newState ); // диагностика не меняет состояние в обработчке изменения проблемы

		base.OnIssueChanged( code, objectName, newState );
	}


	// | private |

	// при изменении состояния проблемы в диагностике
	private void OnIssueStateChanged( Issue issue )
	{
		// вызываем те же методы, что и в собственной реализации диагностики
		// виртуальный метод в наследниках меняет свойство наследника, которое взаимодействует с конфигурацией (тут - базового класса).
		// таким образом, конфигурация базового класса проблемой не меняется и отображаемое состояние
		// проблемы синхронизируется при запуске сервера, когда раздел проблемы обновляет состояние, сообщает об этом изменении для диагностики, которая
		// вызывает этот обработчик.
		base.OnIssueChanged( issue.Code, issue.ObjectName, issue.Status );
	}

	// при обнаружении новой проблемы
	private void OnIssueDetected( Issue issue )
	{
		AddIssue( issue );
	}

	// при исчезновении ранее обнаруженной проблемы
	private void OnIssueResolved( Issue issue )
	{
		RemoveIssue( issue );
	}
}
