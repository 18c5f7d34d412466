using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Умеет сериализовать и десериализовать объекты от запроса и ответа
/// </summary>
public abstract class FrameSplitter
{
	/// <summary>
	/// Представить объект в виде набора массивов байт, которые не копируются при сериализации
	/// </summary>
	/// <param name="objectToSerialize">Сериализуемый объект</param>
	/// <returns>Образовавшиеся массивы байт</returns>
	public abstract List<ReusableArray<byte>> Split(object objectToSerialize);

	/// <summary>
	/// Представить массив байт в виде законченного объекта
	/// </summary>
	/// <param name="data">Массив байт для десериализации, которого затем должны последовать десериализуемые массивы байт, не копируемые при сериализации</param>
	/// <returns>Количество образованных массивов байт, которые не должны копироваться при сериализации</returns>
	public abstract int GetPieceCount(ReusableArray<byte> data);

	/// <summary>
	/// Представить дополнительные массивы байт объекту
	/// </summary>
	/// <param name="data">Массив байт для десериализации</param>
	/// <returns>Неуплотняемый набор данных</returns>
	public abstract object Assemble(List<ReusableArray<byte>> data);
}
