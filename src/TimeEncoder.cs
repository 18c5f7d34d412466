using System;

public static class TimeEncoder
{
	public static readonly DateTime Epoch2000 = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Метод получения ushort[] из DateTime
	/// Используется при формировании запроса везде, где передаётся DateTime пакетом
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static ushort[] EncodeTime(DateTime time)
	{
		// Whole seconds since 2000-01-01 UTC with the fraction dropped; the Kind of time is not
		// considered. Example: 70000 s gives [1, 4464].
		var asInt = (uint)time.Subtract(Epoch2000).TotalSeconds;
		//класс выполнен по спецификации в связи с необходимостью работы с камерами, поэтому числа кодируются в Big Endian
		var highWord = (ushort)(asInt >> 16);
		var lowWord = (ushort)(asInt & 0xFFFF);
		return new[]
		       	{
		       		highWord,
		       		lowWord
		       	};
	}

	/// <summary>
	/// Метод разбора DateTime из ushort[]
	///  Используется при формировании запроса везде, где передаётся DateTime пакетом
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static DateTime DecodeTime(ushort[] time)
	{
		// Expects at least two words, high word first, as EncodeTime writes them.
		var highWord = time[0];
		var lowWord = time[1];

		var asInt = (uint)highWord << 16 | lowWord;
		return Epoch2000.AddSeconds(asInt);
	}
}
