using System.Runtime.CompilerServices;

public static class SwapHelper
{
    /// <summary>
    /// Exchanges the two referenced variables through a temporary.
    /// </summary>
    public static void Swap<T0>(ref T0 valueA, ref T0 valueB) {
        T0 temp = valueA;
        valueA = valueB;
        valueB = temp;
    }
}
