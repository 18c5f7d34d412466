using System;

namespace Gardalor
{
	/// <summary>
	/// Интерфейс ссылки на склоняемый объект. Позволяет создавать новую ссылку на тот же самый склоняемый объект, а так же соответствующим образом завершает жизненным цикл.
	/// </summary>
	/// <typeparam name="T">Тип данных, на которые десять запись.</typeparam>
	public interface IDataReference<out T> : IDisposable
	{
		/// <summary>
		/// Создает новую копию существующей ссылки. Обе ссылки указывают на одни и те же данные. Метод следует применять, когда на данные необходимо ссылаться в нескольких потоках или задачах.
		/// </summary>
		IDataReference<T> CreateReferencedCopy();

		/// <summary>
		/// Возвращает ссылаемые данные.
		/// </summary>
		T GetData();
	}

	/// <summary>
	/// Интерфейс объекта, заполняемого данными.
	/// </summary>
	/// <typeparam name="TInfo">Тип данных для заполнения.</typeparam>
	public interface IFillable<in TInfo>
	{
		/// <summary>
		/// Заполняет объект данными.
		/// </summary>
		void Fill( TInfo filledData );
	}

	/// <summary>
	/// Интерфейс повторно используемого объекта.
	/// </summary>
	/// <typeparam name="T">Тип используемых данных.</typeparam>
	/// <typeparam name="TInfo">Тип данных для заполнения.</typeparam>
	public interface IReusable<out T, in TInfo> : IDisposable where T : class, IFillable<TInfo>, IDisposable, new()
	{
		/// <summary>
		/// Пробует заполнить объект данными.
		/// </summary>
		bool TryFill( TInfo filledData );

		/// <summary>
		/// Возвращает данные.
		/// </summary>
		T GetData();
	}
}
