using System;
using System.Collections.Generic;

public class ObjectClusterMatch {
	public Guid SourceObjectID;
	public Guid TargetObjectID;
	public double Score;
	public List<PartDifference> PartDifferences;
}

public class PartDifference {
	/// <summary>
	/// Индекс части объекта к которой относится кластер
	/// </summary>
	public int Part;

	/// <summary>
	/// Дельта размера кластера
	/// </summary>
	public double SizeDifference;

	/// <summary>
	/// Дельта позиции кластера (евклидово расстояние)
	/// </summary>
	public double PositionDistance;

	/// <summary>
	/// Дельта цвета кластера (CIEDE2000)
	/// </summary>
	public double ColorDifference;

	/// <summary>
	/// Shared instance returned for two missing clusters; do not modify it.
	/// </summary>
	public static readonly PartDifference Empty = new PartDifference {
		Part = 0,
		SizeDifference = 0,
		PositionDistance = 0,
		ColorDifference = 0
	};
}
