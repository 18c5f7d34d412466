/*
 * Holds the settings for one archive column: its data type, a value object, whether the column is
 * indexed, its name, an event save option and whether reading may skip the column.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public class ArchiveColumnSpec
{
    public ArchiveDbDataType DataType;
    public object Data;
    public bool IsIndexing;
    public string ColumnName;
    public EventSaveOptions EventSaveOption;
    public bool IsOptionalForReading;

    public ArchiveColumnSpec(ArchiveDbDataType dataType, object data, bool isIndexing, string colName, EventSaveOptions eventSaveOption, bool isOptionalForReading)
    {
        this.DataType = dataType;
        this.Data = data;
        this.IsIndexing = isIndexing;
        this.ColumnName = colName;
        this.EventSaveOption = eventSaveOption;
        this.IsOptionalForReading = isOptionalForReading;
    }
}
