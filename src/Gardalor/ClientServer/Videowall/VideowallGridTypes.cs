using System;
using System.ComponentModel;
using Gardalor;

namespace Gardalor.ClientServer.Videowall
{
	/// <summary>
	/// Типы сеток видеостен
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum VideowallGridTypes
	{
		/// <summary>
		/// 2x6
		/// </summary>
		[Description( "GUI.Videowall.GridType2X6" )]
		GridType2X6,

		/// <summary>
		/// 3x6
		/// </summary>
		[Description( "GUI.Videowall.GridType3X6" )]
		GridType3X6,

		/// <summary>
		/// 2x4
		/// </summary>
		[Description( "GUI.Videowall.GridType2X4" )]
		GridType2X4,

		/// <summary>
		/// 4x8
		/// </summary>
		[Description( "GUI.Videowall.GridType4X8" )]
		GridType4X8
	}
}
