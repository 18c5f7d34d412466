/*
 * Holds one value to store in the memory archive with its data type, column name, IsIndexing flag
 * and event save option; the constructor only copies its arguments into public fields.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Запись данных для памятного архива
/// </summary>
public class ArchiveRecord
{
    public ArchiveDbDataType DataType;
    public object Data;
    public bool IsIndexing;
    public string ColumnName;
    public EventSaveOptions EventSaveOption;

    public ArchiveRecord(ArchiveDbDataType dataType, object data,
        bool isIndexing, string colName, EventSaveOptions eventSaveOption)
    {
        this.DataType = dataType;
        this.Data = data;
        this.IsIndexing = isIndexing;
        this.ColumnName = colName;
        this.EventSaveOption = eventSaveOption;
    }
}
