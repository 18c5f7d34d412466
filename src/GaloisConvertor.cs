/*
 * Converts a DateTime to and from two 16-bit registers that hold whole seconds since the fixed UTC
 * start time, high word first, so each direction undoes the other.
 */
using System;


public static class GaloisConvertor
	{
		public static readonly DateTime _startDateTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static ushort[] ToRegisters(DateTime time)
		{
			TimeSpan timeSpan = time.Subtract(_startDateTime);
			// Fractions of a second are dropped. For example, 65537 seconds splits into the
			// registers {1, 1}.
			uint seconds = (uint)timeSpan.TotalSeconds;
			ushort highWord = (ushort)(seconds >> 16);
			ushort lowWord = (ushort)seconds;
			return new ushort[2] { highWord, lowWord };
		}

		public static DateTime FromRegisters(ushort[] data)
		{
			ushort highWord = data[0];
			ushort lowWord = data[1];
			uint seconds = ((uint)highWord << 16) | lowWord;
			return _startDateTime.AddSeconds(seconds);
		}
	}
