using System;

/// <summary>
/// Имя и идентификатор объекта.
/// </summary>
public class NamedIdentifier
	{
		#region Variables

		private string _name;
		private Guid _id;

		#endregion Variables

		#region Properties

		/// <summary>
		/// Имя.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Идентификатор.
		/// </summary>
		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

		#endregion Properties
	}
