/// <summary>
/// Преобразует точку.
/// </summary>
public interface IPointTransformer
{
    /// <summary>
    /// Преобразует точку.
    /// </summary>
    /// <param name="rpOriginPoint">Исходная точка</param>
    /// <param name="prevRpOriginPoint">Исходная предыдущая точка</param>
    /// <returns>Преобразованная точка</returns>
    IArchiveReceiverFactory TransformPoint(IItemRepository rpOriginPoint, IArchiveReceiverFactory prevRpOriginPoint);
}
