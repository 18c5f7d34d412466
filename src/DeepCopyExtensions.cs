using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Класс для расширения функционала объекта. Пока что доступно только копирование.
/// </summary>
public static class DeepCopyExtensions
{
	/// <summary>
	/// Делает полную копию объекта и его деталей.
	/// </summary>
	/// <param name="source">Объект на копирование.</param>
	/// <returns>Полная копия объекта.</returns>
	public static T DeepCopy<T>(this T source)
	{
		// Delegates entirely to ObjectCloner, so the type must be serializable.
		return ObjectCloner.DeepCopy<T>(source);
	}
}
