namespace Gardalor.DemoMode
{
    /// <summary>
    /// Тип демо-ключа.
    /// </summary>
    public enum DemoMode
    {
        Public = 1,
        PrivateDeveloper,
    }
}
