using System;

namespace Gardalor.Analysis
{
	/// <summary>
	/// Необходимость смены очереди архива.
	/// </summary>
	public enum ChangeArchiveQueueState
	{
		/// <summary>
		/// NoNeedToChange is 0 and so is the default.
		/// </summary>
		NoNeedToChange,
		NeedChangeToMain,
		NeedChangeToAlternative
	}

	/// <summary>
	/// Тип ссылки на фрагмент кадра.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum FramePartLinkType
	{
		/// <summary>
		/// Adds CustomObject to the values of FramePartType; the two enums share the same order for
		/// their first two members.
		/// </summary>
		MotionObject,
		Face,
		CustomObject
	}
}
