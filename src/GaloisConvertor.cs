using System;


public static class GaloisConvertor
	{
		public static readonly DateTime _startDateTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Whole seconds since 2000-01-01 UTC, high word first; 65537 s gives {1, 1}.
		/// </summary>
		public static ushort[] ToRegisters(DateTime time)
		{
			TimeSpan timeSpan = time.Subtract(_startDateTime);
			uint num = (uint)timeSpan.TotalSeconds;
			ushort num2 = (ushort)(num >> 16);
			ushort num3 = (ushort)num;
			return new ushort[2] { num2, num3 };
		}

		/// <summary>
		/// Requires at least two elements; the high word comes first.
		/// </summary>
		public static DateTime FromRegisters(ushort[] data)
		{
			ushort num = data[0];
			ushort num2 = data[1];
			uint num3 = ((uint)num << 16) | num2;
			return _startDateTime.AddSeconds(num3);
		}
	}
