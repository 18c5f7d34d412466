using System;

/// <summary>
/// класс для оптимального использования проверок времени
/// </summary>
public static class DateTimeExtensions2
{
	/// <summary>
	/// Ограничения дат, используемые для работы с БД  (по сугубо нашему стандарту, d.Ticks != 0)
	/// </summary>
	public static DateTime MinSafeDate;
	/// <summary>
	/// Ограничения дат, используемые для работы с БД  (по сугубо нашему стандарту, d.Ticks != 0)
	/// </summary>
	public static DateTime MaxSafeDate;
	/// <summary>
	/// Начальная дата, 01.01.1970 (UnixEpoh)
	/// </summary>
	public static DateTime UnixEpoch;

	/// <summary>
	/// Инициализировать ограничения дат и начальную дату
	/// </summary>
	static DateTimeExtensions2()
	{
		// Kept one day inside the DateTime range so adding or subtracting up to a day near the
		// limits does not overflow.
		MinSafeDate = DateTime.MinValue.AddDays(1); // Минимальная дата, используемая для работы с БД (по сугубо нашему стандарту)
		MaxSafeDate = DateTime.MaxValue.AddDays(-1); // Максимальная дата, используемая для работы с БД (по сугубо нашему стандарту)
		// Kind is Unspecified, so Unix conversions assume the caller passes UTC.
		UnixEpoch = new DateTime(1970, 1, 1);
	}

	#region Время в мс с неуказанного значения
	/// <summary>
	/// Сколько времени между датами в мс (по модулю)
	/// </summary>
	public static double MillisecondsBetween(this DateTime start, DateTime end)
	{
		return Math.Abs((end - start).TotalMilliseconds);
	}

	/// <summary>
	/// Сколько времени прошло с UtcNow в мс
	/// </summary>
	public static double MillisecondsSinceUtc(this DateTime time)
	{
		// Returns the absolute difference, so a time in the future also gives a positive value.
		return (time.MillisecondsBetween(DateTime.UtcNow));
	}
	#endregion

	#region Изменение таймеров
	/// <summary>
	/// Если заходить в метод слишком часто, то надо сделать задержку
	/// </summary>
	[Obsolete("Устарело от июня 2020. Использовать метод из CommonTools, DateTimeUtils.cs")]
	public static bool IsTickTimeOver(int lastTick, double intervalMs)
	{
		// Environment.TickCount wraps about every 24.9 days, so a negative difference is treated
		// as expired and the caller runs rather than waiting forever.
		var x = Environment.TickCount - lastTick;
		return x > intervalMs || x < 0;
	}

	/// <summary>
	/// Если заходить в метод слишком часто, то надо сделать задержку, Обновляет переменную
	/// </summary>
	/// <param name="lastTick">Время внутри переменной сравнения.</param>
	/// <param name="intervalMs">В миллисекундах – время, через которое мы разрешим работу метода</param>
	/// <returns>ииии начнем работать. True Если уже пора начинать работу с переменной (последний таймер она содержит в себе время более intervalMs миллисекунд). Переменная будет заменена последним значением TickCount</returns>
	public static bool ResetTickIfExpired(ref int lastTick, double intervalMs)
	{
		var tc = Environment.TickCount;
		var x = tc - lastTick;
		var r = x > intervalMs || x < 0;
		if (r)
		{
			// The tick is stored only when the interval expired, so repeated early calls never
			// push the next allowed moment further away.
			lastTick = tc;
		}
		return r;
	}

	/// <summary>
	/// Если заходить в метод слишком часто, то надо сделать задержку, Обновляет переменную
	/// </summary>
	/// <param name="lastTick">Время внутри переменной сравнения.</param>
	/// <param name="intervalMs">В миллисекундах – время, через которое мы разрешим работу метода</param>
	/// <param name="resultIfEmpty">Если переменная не содержит внутри времени – вернуть сообщение о возможности работы</param>
	/// <returns>ииии начнем работать. True Если уже пора начинать работу с переменной (последний таймер она содержит в себе время более intervalMs миллисекунд, или её не было). Переменная будет обновлена/создана последним значением TickCount</returns>
	public static bool ResetTickIfExpired(ref int? lastTick, double intervalMs, bool resultIfEmpty = false)
	{
		// A missing value is filled with the current tick, so the first call only starts the
		// interval and returns resultIfEmpty; later calls compare against it.
		if (!lastTick.HasValue)
		{
			lastTick = Environment.TickCount;
			return resultIfEmpty;
		}

		var tc = Environment.TickCount;
		var x = tc - lastTick.Value;
		var r = x > intervalMs || x < 0;
		if (r)
		{
			lastTick = tc;
		}
		return r;
	}

	/// <summary>
	/// Обновляет время старта цикла, если запустимый код начинают выполняться слишком часто (таймер сброса времени выполнения)
	/// </summary>
	/// <param name="lastTick">Время внутри переменной сравнения.</param>
	/// <param name="intervalMs">В миллисекундах – время, через которое мы разрешим работу метода. Мы обязаны инициализировать переменную с предыдущей константой! По истечению времени, когда новый код готов работать – обнуляем время (в остальных случаях время не обновляем)</param>
	[Obsolete("Устарело от июня 2020. Использовать метод из CommonTools, DateTimeUtils.cs")]
	public static bool ResetTickIfReached(ref int lastTick, double intervalMs)
	{
		var tc = Environment.TickCount;
		var x = tc - lastTick;
		// Unlike ResetTickIfExpired this uses >=, so with intervalMs 1000 a difference of exactly
		// 1000 ms already counts as reached.
		var r = x >= intervalMs || x < 0;
		if (r)
		{
			lastTick = tc;
		}
		return r;
	}

	/// <summary>
	/// Работа метода (например) лишь раз в x секунд
	/// </summary>
	/// <param name="startTick">Начальное время</param>
	/// <param name="intervalMs">Время, которое необходимо подождать по умолчанию</param>
	public static bool IsWithinTickInterval(int startTick, double intervalMs)
	{
		var x = Environment.TickCount - startTick;
		// This is the inverse check: true only while 0 <= elapsed < intervalMs, so after a tick
		// wrap it reports false.
		return x < intervalMs && x >= 0;
	}


	/// <summary>
	/// Если заходить в метод слишком часто, то надо сделать задержку
	/// </summary>
	/// <param name="current">Основное, текущее значение</param>
	/// <param name="previous">Значение, с которым надо сравнить</param>
	/// <param name="intervalMs">В миллисекундах – время, через которое мы разрешим работу метода</param>
	/// <param name="allowNegative">Если вычисляются временные артефакты (значение отрицательно) – здесь возможность контроля ожидания (с учетом разности времени)</param>
	[Obsolete("Устарело от июня 2020. Использовать метод из CommonTools, DateTimeUtils.cs")]
	public static bool IsTimeOver(DateTime current, DateTime previous, double intervalMs, bool allowNegative = true)
	{
		try
		{
			// Subtracting DateTime values ignores Kind, so both arguments must use the same clock
			// (both UTC or both local) for the interval to mean anything.
			var x = (current - previous).TotalMilliseconds;
			return x > intervalMs || (allowNegative && x < 0);
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "IsTimeOver for DateTime");
		}
		// Any failure falls through to true, so an error lets the action run instead of blocking
		// it.
		return true;
	}
	/// <summary>
	/// Если заходить в метод слишком часто, то надо сделать задержку
	/// </summary>
	/// <param name="current">Основное, текущее значение</param>
	/// <param name="previous">Значение, с которым надо сравнить</param>
	/// <param name="intervalMs">В миллисекундах – время, через которое мы разрешим работу метода</param>
	public static bool ResetDateIfExpired(DateTime current, ref DateTime previous, double intervalMs)
	{
		// Starts as true so that if the subtraction throws, previous is still moved to current and
		// the action is allowed.
		var r = true;
		try
		{
			var x = (current - previous).TotalMilliseconds;
			// A negative difference (clock moved back) counts as expired and resets previous to
			// current.
			r = x > intervalMs || x < 0;
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "IsTimeOver for DateTime");
		}
		if (r) { previous = current; }
		return r;
	}

	/// <summary>
	/// Мы должны получить минимальную из дат (то, что будет более ранней во времени, но может быть и null)
	/// </summary>
	public static DateTime? EarliestOf(DateTime? first, DateTime? second)
	{
		// A null argument is ignored; the result is null only when both are null.
		if (second == null)
		{
			return first;
		}

		if (first == null)
		{
			return second;
		}

		// On equal dates second is returned; the values are the same either way.
		return first.Value < second.Value ? first : second;
	}

	/// <summary>
	/// Мы должны получить максимальную из дат (то, что будет более отдалённым по времени, но может быть и null)
	/// </summary>
	public static DateTime? LatestOf(DateTime? first, DateTime? second)
	{
		if (second == null)
		{
			return first;
		}

		if (first == null)
		{
			return second;
		}

		// On equal dates second is returned, as in EarliestOf.
		return first.Value > second.Value ? first : second;
	}

	/// <summary>
	/// Получить число секунд с 01.01.1970 по дату, переданную в параметрах.
	/// </summary>
	public static long ToUnixTimeSeconds(DateTime time)
	{
		// Convert.ToInt64 rounds to nearest rather than truncating: 1.5 seconds gives 2, and the
		// midpoint goes to the even value.
		return System.Convert.ToInt64((time - new DateTime(1970, 1, 1)).TotalSeconds);
	}
	#endregion
}
