/*
 * Holds the settings for one export along with parallel lists of cameras and names that are
 * matched by index. SelectItem narrows a request to a single camera and name pair and keeps every
 * other setting.
 */
using Gardalor.Archiving.ArchiveExport;
using System;
using System.Collections.Generic;

public class ExportRequest
{
    /// <summary>
    /// This is the only field that is not readonly. A request built by SelectItem takes its current
    /// value at that moment.
    /// </summary>
    public bool IncludeAttachments;
    public readonly bool IsDraft;
    public readonly DateTime StartTime;
    public readonly DateTime StopTime;
    public readonly ExportType Format;
    public readonly List<string> Names;
    public readonly double Ratio;
    public readonly bool IsCompressed;
    public readonly List<ExportItem> Cameras;
    public ExportRequest(List<ExportItem> cameras, bool includeAttachments, DateTime startTime, DateTime stopTime, ExportType type, List<string> paths, double ratio, bool isCompressed, bool isDraft)
    {
        IncludeAttachments = includeAttachments;
        StartTime = startTime;
        StopTime = stopTime;
        Format = type;
        Names = paths;
        Ratio = ratio;
        IsCompressed = isCompressed;
        Cameras = cameras;
        IsDraft = isDraft;
    }
    /// <summary>
    /// The index must be valid in both Cameras and Names, or the list indexer throws. For example,
    /// index 1 gives a request holding only Cameras[1] and Names[1].
    /// </summary>
    public ExportRequest SelectItem(int cameraIndex)
    {
        List<ExportItem> camera = new List<ExportItem> { Cameras[cameraIndex] };
        List<string> path = new List<string> { Names[cameraIndex] };
        return new ExportRequest(camera, IncludeAttachments, StartTime, StopTime, Format, path, Ratio, IsCompressed, IsDraft);
    }
}
