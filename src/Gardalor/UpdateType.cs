/*
 * Describes one auto-update as a serializable value holding its level, target type, bitness and
 * file name, with equality comparing only the level and bitness.
 */
using System;
using System.IO.Compression;
using Newtonsoft.Json;

namespace Gardalor
{
	[Serializable()]
	[GardalorSerializable]
	public struct UpdateType
	{
		[System.Runtime.Serialization.OptionalField]
		public AutoUpdateLevels UpdateLevel;
		
		[System.Runtime.Serialization.OptionalField]
		public AutoUpdateType UpdateTargetType;
		
		[System.Runtime.Serialization.OptionalField]
		public bool Is64Bit;

		[System.Runtime.Serialization.OptionalField]
		public string UpdateFileName;

		public UpdateType(AutoUpdateLevels updateLevel, bool is64Bit, AutoUpdateType targetType)
		{
			UpdateLevel = updateLevel;
			UpdateTargetType = targetType;
			Is64Bit = is64Bit;
			// The file name starts empty rather than null, because the constructor takes no
			// parameter for it.
			UpdateFileName = string.Empty;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is UpdateType))
			{
				return false;
			}

			UpdateType t = (UpdateType)obj;

			// UpdateTargetType and UpdateFileName are ignored, so two updates differing only in
			// those compare equal.
			return (t.UpdateLevel == this.UpdateLevel) && (t.Is64Bit == this.Is64Bit);
		}
	}
}
