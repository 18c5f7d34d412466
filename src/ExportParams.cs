/*
 * Bundles the settings of an archive export; ForChannel derives a copy of them that is limited to
 * one channel.
 */
using System;
using System.Collections.Generic;

public class ExportParams {

  /// <summary>
  /// This is the only field that is not readonly, so it can change after construction, and
  /// ForChannel copies whatever value it holds at that moment.
  /// </summary>
  public bool isSyncEnabled;
  public readonly bool isFinal;
  public readonly DateTime fromDate;
  public readonly DateTime toDate;
  public readonly Gardalor.Archiving.ArchiveExport.ExportType exportType;
  public readonly List<string> labels;
  public readonly double frameRate;
  public readonly bool isCompressed;
  public readonly List<ChannelInfo> channels;

  public ExportParams(List<ChannelInfo> channels, bool isSyncEnabled, DateTime fromDate, DateTime toDate, Gardalor.Archiving.ArchiveExport.ExportType exportType, List<string> labels, double frameRate, bool isCompressed, bool isFinal) {
    this.isSyncEnabled = isSyncEnabled;
    this.fromDate = fromDate;
    this.toDate = toDate;
    this.exportType = exportType;
    this.labels = labels;
    this.frameRate = frameRate;
    this.isCompressed = isCompressed;
    this.channels = channels;
    this.isFinal = isFinal;
  }

  public ExportParams ForChannel(int x) {
    // Channels and labels are paired by index, so labels also needs an entry at x. An out-of-range
    // x makes List throw ArgumentOutOfRangeException.
    var c = new List<ChannelInfo> {channels[x]};
    var f = new List<string> {labels[x]};

    return new ExportParams(
        c,
        isSyncEnabled,
        fromDate,
        toDate,
        exportType,
        f,
        frameRate,
        isCompressed,
        isFinal
    );
  }
}
