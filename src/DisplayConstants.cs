/// <summary>
/// Вспомогательные константы отображения
/// </summary>
public static class DisplayConstants
{
    #region Открытые

    /// <summary>
    /// Начальный коэффициент изменения изображения
    /// </summary>
    public static double DefaultScale = 1.0;

    /// <summary>
    /// Отступ вокруг изображения - превью
    /// </summary>
    public static double ThumbnailPadding = 20.0;

    /// <summary>
    /// Максимальный коэффициент изменения изображения
    /// </summary>
    public static double MaxScaleFactor = 2.0;

    #endregion
}
