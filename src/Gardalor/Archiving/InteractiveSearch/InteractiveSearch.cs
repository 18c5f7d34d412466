using System;
using Gardalor.Archiving.ArchiveExport;

namespace Gardalor.Archiving.InteractiveSearch
{
	/// <summary>
	/// Направление движения в истории объекта.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum MovingDirection
	{
		/// <summary>
		/// Направление не важно.
		/// </summary>
		None,

		/// <summary>
		/// Движение "от объекта" вперед по направлению.
		/// </summary>
		First,

		/// <summary>
		/// Движение "назад от объекта" по направлению.
		/// </summary>
		Second,

		/// <summary>
		/// На наличие объекта.
		/// </summary>
		Both
	}

	/// <summary>
	/// Условие сравнения шаблонов.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum SearchPatternCondition
	{
		/// <summary>
		/// Похож на любой из.
		/// </summary>
		SimiliarToAny,

		/// <summary>
		/// Похож на все.
		/// </summary>
		SmiliarToAll,

		/// <summary>
		/// Похож на наибольшее количество.
		/// </summary>
		SimilarToMost,

		/// <summary>
		/// Похож на группу только из эталонных.
		/// </summary>
		SimilarToGroup
	}

	/// <summary>
	/// Параметры интерактивного поиска по каналу.
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public struct InteractiveSearchChannelParams
	{
		/// <summary>
		/// Идектор канала.
		/// </summary>
		public Guid Channel;

		/// <summary>
		/// The object the search starts from; a struct default leaves this as Guid.Empty.
		/// </summary>
		public Guid StartObject;

		/// <summary>
		/// Время от.
		/// </summary>
		public DateTime FromTime;

		/// <summary>
		/// Время до.
		/// </summary>
		public DateTime ToTime;
	}
}
