/// <summary>
/// Вспомогательные операции обмена значений.
/// </summary>
public static class Swapper
{
    /// <summary>
    /// Меняет местами значения в переданных переменных.
    /// </summary>
    /// <typeparam name="T">Тип параметров.</typeparam>
    /// <param name="x">Первый параметр.</param>
    /// <param name="y">Второй параметр.</param>
    public static void Swap<T>(ref T x, ref T y)
    {
        // Swaps through a temporary value, so it also works when x and y refer to the same
        // variable.
        T tmp = x;
        x = y;
        y = tmp;
    }
}
