/// <summary>
/// Exchanges the values of two variables through a temporary, for any type T.
/// </summary>
public static class SwapUtility {
    public static void Swap<T>(ref T a, ref T b) {
        T c = a;
        a = b;
        b = c;
    }
}
