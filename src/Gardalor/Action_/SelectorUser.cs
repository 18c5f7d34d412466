/*
 * Pairs a user with a flag saying whether it is selected.
 */
using System;

namespace Gardalor.Action_
{
	[Serializable]
	[GardalorSerializable]
	public class SelectorUser
	{
		public Config.User UserForPush
		{
			get;
			set;
		}

		public bool IsSelected
		{
			get;
			set;
		}
	}
}
