using System;
using Gardalor.Tour;

/// <summary>
/// Аргументы события изменения состояния тура.
/// </summary>
public class TourStateEventArgs : EventArgs
	{
		#region Variables

		/// <summary>
		/// Preset number that the tour controller sends to the camera as a go-to-preset command.
		/// </summary>
		private int _presetNum;

		#endregion Variables

		#region Properties

		/// <summary>
		/// Состояние тура.
		/// </summary>
		public PtzTourState TourState { get; set; }

		/// <summary>
		/// Номер пресета.
		/// </summary>
		public int PresetNum
		{
			get { return _presetNum; }
			set { _presetNum = value; }
		}

		#endregion Properties
	}
