using System;

/// <summary>
/// Аргументы события, сообщающего об изменении критериев поиска в архиве
/// </summary>
class ProviderChangedEventArgs : EventArgs
{
	readonly ArchiveSearchCriteria _oldValue;
	readonly ArchiveSearchCriteria _newValue;

	/// <summary>
	/// Возвращает прежние критерии
	/// </summary>
	public ArchiveSearchCriteria OldProvider
	{
		get { return _oldValue; }
	}

	/// <summary>
	/// Возвращает новые критерии
	/// </summary>
	public ArchiveSearchCriteria NewProvider
	{
		get { return _newValue; }
	}

	/// <summary>
	/// Инициализирует новый экземпляр класса ProviderChangedEventArgs.
	/// </summary>
	public ProviderChangedEventArgs(ArchiveSearchCriteria oldVal, ArchiveSearchCriteria newVal)
	{
		_oldValue = oldVal;
		_newValue = newVal;
	}
}

/// <summary>
/// Потокобезопасная переменная для хранения текущих критериев поиска в архиве
/// </summary>
class FrameSourceSwitcher
{
	/// <summary>
	/// Starts at ArchiveSearchCriteria.Default, not null.
	/// </summary>
	private ArchiveSearchCriteria _queueProvider;
	readonly object _syncRoot = new object();

	public FrameSourceSwitcher()
	{
		_queueProvider = ArchiveSearchCriteria.Default;
	}

	/// <summary>
	/// Устанавливает критерии поиска.
	/// Если notify истинно, вызывается событие ProviderChanged
	/// </summary>
	public void SetProvider(ArchiveSearchCriteria providerNext, bool notify = true)
	{
		ArchiveSearchCriteria providerPrev;
		
		// Swap under the lock so the previous value reported in the event is the one actually
		// replaced.
		lock (_syncRoot)
		{
			providerPrev = _queueProvider;
			_queueProvider = providerNext;
		}

		if (notify)
			ProviderChanged?.Invoke(null, new ProviderChangedEventArgs(providerPrev, providerNext));
	}

	/// <summary>
	/// Получает критерии поиска
	/// </summary>
	public ArchiveSearchCriteria GetProvider()
	{
		lock (_syncRoot)
		{
			return _queueProvider;
		}
	}

	/// <summary>
	/// Происходит если значение переменной изменяется
	/// </summary>
	public event EventHandler<ProviderChangedEventArgs> ProviderChanged;

	/// <summary>
	/// Возвращает истину, если текущие критерии не заданы или отличаются от переданных.
	/// Отметка времени сравнивается, только если checkTimeStamp истинно.
	/// </summary>
	/// <param name="queueProvider"></param>
	/// <param name="checkTimeStamp"></param>
	/// <returns></returns>
	public bool IsDifferentFrom(ArchiveSearchCriteria queueProvider, bool checkTimeStamp = false)
	{
		ArchiveSearchCriteria queueProviderNext;

		lock (_syncRoot)
		{
			// The comparison runs on a snapshot taken under the lock; the value may change before
			// the result is used.
			queueProviderNext = _queueProvider;
		}

		// Any mismatch of source, result limit, live flag or search mode makes the result true; a
		// timestamp mismatch counts only when checkTimeStamp is true.
		return queueProviderNext == null || 
		       !queueProviderNext.MatchesSource(queueProvider) ||
		       !queueProviderNext.MatchesResultLimit(queueProvider) ||
		       !queueProviderNext.MatchesIsLive(queueProvider) ||
		       !queueProviderNext.MatchesSearchMode(queueProvider) ||
		       (!queueProviderNext.MatchesTimeStamp(queueProvider) && checkTimeStamp);
	}
}
