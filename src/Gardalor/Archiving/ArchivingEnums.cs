using System;
using System.ComponentModel;

namespace Gardalor.Archiving
{
	/// <summary>
	/// Действие с архивом.
	/// </summary>
	public enum ArchiveAction
	{
		/// <summary>
		/// None is 0 and means no action.
		/// </summary>
		None,
		Find,
		PlayForward,
		PlayBackward,
		Stop,
		NextFrame,
		PrevFrame
	}

	/// <summary>
	/// Тип канала архива.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum ArchiveChannelType
	{
		/// <summary>
		/// Values 0, 1, 2, 4 and 8 are explicit and mostly powers of two, but the type is not
		/// marked [Flags], so use one value at a time.
		/// </summary>
		Main = 0,
		Reserved = 1,
		Other = 2,
		SdCards = 4,
		Duplicate = 8
	}

	/// <summary>
	/// Типы данных базы архива.
	/// </summary>
	public enum ArchiveDbDataType
	{
		/// <summary>
		/// Explicit values starting at 1, so 0 is not a valid data type.
		/// </summary>
		Bool = 1,
		Int32 = 2,
		Int64 = 3,
		Double = 4,
		DateTime = 5,
		String = 6,
		Guid = 7,
		Blob = 8,
		VarChar64 = 9
	}

	/// <summary>
	/// Действие получателя кадров архива.
	/// </summary>
	public enum ArchiveFrameReceiverAction
	{
		/// <summary>
		/// Find, PlayForward and PlayBackward use powers of two, as do the Next/Prev values and
		/// Stop. The downloading values 21 and 41 are not powers of two, so this type cannot be
		/// read as flags.
		/// </summary>
		None = 0,
		Find = 1,
		PlayForward = 2,
		PlayBackward = 4,
		DownloadingForward = 21,
		DownloadingBackward = 41,
		NextAsync = 8,
		PrevAsync = 16,
		NextSync = 32,
		PrevSync = 64,
		Stop = 128
	}

	/// <summary>
	/// Приоритет метки архива.
	/// </summary>
	public enum ArchiveMarkPriority
	{
		/// <summary>
		/// The Description values are resource keys for display; the member name Hight must stay as
		/// it is because it is the identifier.
		/// </summary>
		[Description( "GUI.ArchiveMarkEditor.ZeroPriority" )]
		Zero,
		[Description( "GUI.ArchiveMarkEditor.LowPriority" )]
		Low,
		[Description( "GUI.ArchiveMarkEditor.MediumPriority" )]
		Medium,
		[Description( "GUI.ArchiveMarkEditor.HighPriority" )]
		Hight,
		[Description( "GUI.ArchiveMarkEditor.CriticalPriority" )]
		Critical
	}

	/// <summary>
	/// Корневые типы событий.
	/// </summary>
	[Flags]
	public enum EventRootTypes
	{
		/// <summary>
		/// Flags: a combination such as Server | User gives 6.
		/// </summary>
		[Description( "None" )]
		None = 0,
		[Description( "Unknown" )]
		Unknown = 1,
		[Description( "Server" )]
		Server = 2,
		[Description( "User" )]
		User = 4,
		[Description( "Device" )]
		Device = 8,
		[Description( "Analysers" )]
		Analysers = 16
	}

	/// <summary>
	/// Масштаб фрагмента кадра.
	/// </summary>
	public enum FramePartScale
	{
		/// <summary>
		/// Default is 0.
		/// </summary>
		Default,
		Middle,
		Original
	}

	/// <summary>
	/// Тип фрагмента кадра.
	/// </summary>
	public enum FramePartType
	{
		/// <summary>
		/// MotionObject is 0.
		/// </summary>
		MotionObject,
		Face
	}

	/// <summary>
	/// Обработчик появления нового архива.
	/// </summary>
	[Serializable]
	public delegate void NewArchiveHandler( object sender, NewArchiveEventArgs e );
}
