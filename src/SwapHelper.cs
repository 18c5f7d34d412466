/*
 * Exchanges two variables of any type in place through a temporary copy.
 */
using System.Runtime.CompilerServices;

public static class SwapHelper
{
    public static void Swap<T>(ref T valueA, ref T valueB) {
        T temp = valueA;
        valueA = valueB;
        valueB = temp;
    }
}
