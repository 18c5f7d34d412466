public static class SwapUtils
{
    /// <summary>
    /// Меняет местами два объекта
    /// </summary>
    public static void Swap<T>(ref T first, ref T second)
    {
        // For reference types only the references are exchanged.
        var temp = first;
        first = second;
        second = temp;
    }
}
