using Gardalor.Common;

namespace Gardalor.Buffering
{
	/// <summary>
	/// Интерфейс объекта, помещаемого в задержанный буфер.
	/// </summary>
	public interface IDelayBuffer<T> where T : class, IReferencedData
	{
		/// <summary>
		/// Записывает существующий объект в задержанный буфер.
		/// Если объект не существует – создает новый.
		/// Возвращает объект в задержанном буфере.
		/// </summary>
		void Enqueue(System.DateTime now, T data);

		/// <summary>
		/// Получает существующий объект из задержанного буфера.
		/// Возвращает null в случае отсутствия такового.
		/// </summary>
		T Dequeue(System.DateTime now);

		/// <summary>
		/// Очищает наполнение буфера.
		/// </summary>
		void ClearItems();

		/// <summary>
		/// Очищает учтенную статистику записи и чтения из буфера.
		/// </summary>
		void ClearStatistics();

		/// <summary>
		/// Событие уменьшения размера буфера для избежания накопления выше установленного порога
		/// </summary>
		event System.Action Shrinked;
	}
}
