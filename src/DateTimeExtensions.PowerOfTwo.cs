public static partial class DateTimeExtensions
{
    /// <summary>
    /// Степень двойки
    /// </summary>
    public static bool IsPowerOfTwo(uint num)
    {
        // Clearing the lowest set bit leaves zero only when exactly one bit was set; e.g. 8 & 7 =
        // 0, while 6 & 5 = 4.
        return (num != 0) && ((num & (num - 1)) == 0);
    }
}
