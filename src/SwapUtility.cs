/// <summary>
/// Exchanges two variables through their references.
/// </summary>
public static class SwapUtility {
    public static void Swap<T0>(ref T0 a, ref T0 b) {
        T0 c = a;
        a = b;
        b = c;
    }
}
