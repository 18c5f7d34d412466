using System;

namespace Gardalor.Analysis.CrossCameraTracking
{
	/// <summary>
	/// Направление начального поиска межкамерного сопровождения.
	/// </summary>
	public enum CrossCameraTrackingStartSearchDirection
	{
		/// <summary>
		/// ForwardNearest is 0 and so is the default direction.
		/// </summary>
		ForwardNearest,
		BackwardNearest,
		BothDirectionsNearest
	}

	/// <summary>
	/// Направление шага поиска межкамерного сопровождения.
	/// </summary>
	public enum CrossCameraTrackingStepSearchDirection
	{
		/// <summary>
		/// Forward is 0.
		/// </summary>
		Forward,
		Backward,
		CurrentInterval
	}

	/// <summary>
	/// Скорость снижения порога.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum ThresholdDecreaseRate
	{
		/// <summary>
		/// None is 0 and means the threshold does not decrease.
		/// </summary>
		None,
		Low,
		Middle,
		High
	}
}
