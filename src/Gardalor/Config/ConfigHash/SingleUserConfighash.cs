/*
 * Serializable carrier pairing a hash string with its config id and user id.
 */
using System;
namespace Gardalor.Config.ConfigHash
{
	[Serializable]
	[GardalorSerializable]
	public class SingleUserConfigHash
	{
		public string HashString { get; set; }

		public Guid ConfigId { get; set; }

		public Guid UserId { get; set; }
	}
}
