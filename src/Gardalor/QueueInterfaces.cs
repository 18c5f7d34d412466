using System.Collections.Generic;
using System.Threading;

namespace Gardalor
{
	/// <summary>
	/// Интерфейс чтения из очереди.
	/// </summary>
	public interface IQueueReader<T>
	{
		/// <summary>
		/// Извлекает элемент из очереди.
		/// </summary>
		T Dequeue();

		/// <summary>
		/// Извлекает элемент из очереди с ожиданием.
		/// </summary>
		T Dequeue( int millisecondTimeout );

		/// <summary>
		/// Извлекает элемент из очереди и возвращает объект ожидания.
		/// </summary>
		T Dequeue( out WaitHandle waitHandle );

		/// <summary>
		/// Извлекает все элементы из очереди.
		/// </summary>
		List<T> DequeueAll();

		/// <summary>
		/// Извлекает все элементы из очереди с ожиданием.
		/// </summary>
		List<T> DequeueAll( int millisecondTimeout );

		/// <summary>
		/// Извлекает все элементы из очереди и возвращает объект ожидания.
		/// </summary>
		List<T> DequeueAll( out WaitHandle waitHandle );

		/// <summary>
		/// Задает параметры уведомления о поступлении данных.
		/// </summary>
		void SetNotifyData( SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty );

		/// <summary>
		/// Возвращает объект ожидания.
		/// </summary>
		WaitHandle GetWaitHandle();

		/// <summary>
		/// Есть ли данные в очереди.
		/// </summary>
		bool HasData { get; }

		/// <summary>
		/// Имя группы.
		/// </summary>
		string GroupName { get; set; }

		/// <summary>
		/// Является ли очередь клиент-серверной.
		/// </summary>
		bool IsClientServerQueue { get; set; }

		/// <summary>
		/// Releases the queue; the writer side reports this through IQueueWriter.IsDisposed.
		/// </summary>
		void Dispose();
	}

	/// <summary>
	/// Интерфейс записи в очередь.
	/// </summary>
	public interface IQueueWriter<T>
	{
		/// <summary>
		/// Помещает элемент в очередь.
		/// </summary>
		void Enqueue( T data );

		/// <summary>
		/// Освобождена ли очередь.
		/// </summary>
		bool IsDisposed { get; }
	}
}
