using System;

/// <summary>
/// Аргументы события с идентификатором тура.
/// </summary>
public class TourIdEventArgs : EventArgs
	{
		#region Variables

		/// <summary>
		/// Defaults to Guid.Empty until set.
		/// </summary>
		private Guid _tourId;

		#endregion Variables

		#region Properties

		/// <summary>
		/// Идентификатор тура.
		/// </summary>
		public Guid TourId
		{
			get { return _tourId; }
			set { _tourId = value; }
		}

		#endregion Properties
	}
