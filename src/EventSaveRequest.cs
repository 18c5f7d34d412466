using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Класс оберта для хранения данных разных типов, которые могут записываться в архив
/// </summary>
public class EventSaveRequest
{
    /// <summary>
    /// Тип данных
    /// </summary>
    public ArchiveDbDataType DataType;

    /// <summary>
    /// Данные
    /// </summary>
    public object data;

    /// <summary>
    /// Индексируемые данные по таймкоду
    /// </summary>
    public bool IsIndexing;

    /// <summary>
    /// Название колонки
    /// </summary>
    public string colName;

    /// <summary>
    /// Каким методом сохранять эту информацию
    /// </summary>
    public EventSaveOptions EventSaveOption;

    /// <summary>
    /// Конструктор класса обертки с данными 
    /// </summary>
    /// <param name="dataType">Тип</param>
    /// <param name="data">Данные</param>
    /// <param name="isIndexing">Индексируемые данные по таймкоду</param>
    /// <param name="colName">Имя заголовка</param>
    /// <param name="eventSaveOption">Каким методом сохранять эту информацию</param>
    public EventSaveRequest(
        ArchiveDbDataType dataType, object data, bool isIndexing, string colName,
        EventSaveOptions eventSaveOption)
    {
        // The constructor stores every argument as given, with no null or range check, so colName
        // and data may be null here.
        DataType = dataType;
        this.data = data;
        IsIndexing = isIndexing;
        this.colName = colName;
        EventSaveOption = eventSaveOption;
    } //ctor
} //class EventSaveRequest
