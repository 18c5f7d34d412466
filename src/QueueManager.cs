/*
 * Keeps a lock-guarded set of archive cursors and drives them from outside. Tick, Pump and Drain
 * each copy the list under the lock and then call the cursors without holding it. This lets
 * handlers and cursor calls add or remove cursors without deadlock. Drain raises ProcessingStarted
 * and ProcessingFinished around its wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#pragma warning disable 1591   // Скрывает предупреждения библиотеки "отсутствие XML-комментариев для видимых внешне типов и их элементов"

class QueueManager : IDisposable
{
	bool _isDisposed;
	readonly List<IArchiveCursor> _queueProviders;
	readonly object _syncRoot = new object();

	public QueueManager()
	{
		this._queueProviders = new List<IArchiveCursor>();
	}

	/// <summary>
	/// A second call returns at once. Clearing the events drops every subscriber.
	/// </summary>
	public void Dispose()
	{
		if (_isDisposed)
			return;

		_isDisposed = true;
		Clear();
		ProcessingStarted = null;
		ProcessingFinished = null;
	}

	/// <summary>
	/// Добавление курсора архива
	/// </summary>
	/// <param name="queueProvider"></param>
	public void AddProvider(IArchiveCursor queueProvider)
	{
		lock (_syncRoot)
		{
			// Duplicates, judged by Equals, are ignored, so each cursor appears only once.
			if (_queueProviders.Exists(provider => Equals(provider, queueProvider)))
				return;

			_queueProviders.Add(queueProvider);
		}
	}

	/// <summary>
	/// Удаление курсора архива
	/// </summary>
	/// <param name="queueProvider"></param>
	public void RemoveProvider(IArchiveCursor queueProvider)
	{
		lock (_syncRoot)
		{
			if (!_queueProviders.Exists(provider => Equals(provider, queueProvider)))
				return;

			_queueProviders.Remove(queueProvider);
		}
	}

	public void Clear()
	{
		lock (_syncRoot)
		{
			_queueProviders.Clear();
		}
	}


	/// <summary>
	/// Передает всем курсорам архива новую скорость.
	/// </summary>
	public void Tick(double speed)
	{
		List<IArchiveCursor> queueProviders;

		lock (_syncRoot)
		{
			// A copy, so cursor calls run outside the lock and may change the list safely.
			queueProviders = new List<IArchiveCursor>(_queueProviders);
		}

		if (!queueProviders.Any())
			return;

		foreach (IArchiveCursor queueProvider in queueProviders)
		{
			queueProvider.SetSpeed(speed);
		}
	}

	/// <summary>
	/// Продвигает курсоры архива и приостанавливает те, что не на паузе.
	/// </summary>
	public void Pump()
	{
		List<IArchiveCursor> queueProviders;

		lock (_syncRoot)
		{
			queueProviders = new List<IArchiveCursor>(_queueProviders);
		}

		foreach (IArchiveCursor queueProvider in queueProviders)
		{
			// A cursor that advanced gets a null speed. Every cursor left running is then paused.
			if (queueProvider.TryMoveNext())
				queueProvider.SetSpeed(null);

			if (!queueProvider.IsPaused())
				queueProvider.Pause();
		}
	}

	/// <summary>
	/// Дожидается, пока все курсоры архива не встанут на паузу
	/// </summary>
	public void Drain()
	{
		List<IArchiveCursor> queueProviders;

		lock (_syncRoot)
		{
			queueProviders = new List<IArchiveCursor>(_queueProviders);
		}

		// With no cursor seeking, no events are raised and the method returns.
		if (!queueProviders.Any(provider => provider.IsSeeking()))
			return;

		bool flushed;

		try
		{
			ProcessingStarted?.Invoke();

			flushed = queueProviders.All(provider => provider.IsPaused());

			// Each pass advances and pauses the cursors that are still running. Passes repeat 40
			// ms apart until all of them report paused.
			while (!flushed)
			{
				foreach (IArchiveCursor queueProvider in queueProviders)
				{
					if (!queueProvider.IsPaused())
					{
						if (queueProvider.TryMoveNext())
							queueProvider.SetSpeed(null);

						queueProvider.Pause();
					}
				}

				flushed = queueProviders.All(provider => provider.IsPaused());

				if (!flushed)
				    Thread.Sleep(40);
			}
		}
		finally
		{
			// Runs even if a cursor call throws, so every ProcessingStarted is paired with a
			// ProcessingFinished.
			ProcessingFinished?.Invoke();
		}
	}


	public event Action ProcessingStarted;

	public event Action ProcessingFinished;
}
