/*
 * Carries the settings for one archive export: the sources, time range, export type, output paths,
 * frame rate, filter and flags, along with the notifier. ExtractSingle splits a multi-source
 * request into per-source requests by pairing sourceItems and outputPaths by index. The split
 * request shares the same notifier, filter and descriptor instances. The constructor does no
 * validation, so null lists are accepted until ExtractSingle indexes them.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;

public class ArchiveExportRequest
{
	#region Fields
	/// <summary>
	/// Unlike the other public fields, this one is not readonly and can change after construction.
	/// </summary>
	public bool isFullExport;
	public readonly bool isCompressed;
	public readonly DateTime fromDate;
	public readonly DateTime toDate;
	public readonly ArchiveExport.ExportType exportType;
	/// <summary>
	/// Index i here is the destination for sourceItems[i].
	/// </summary>
	public readonly List<string> outputPaths;
	public readonly double frameRate;
	public readonly bool keepTimestamps;
	public readonly List<DeviceDescriptor> sourceItems;
	public readonly ArchiveExportFilter filter;
	public readonly bool overwriteExisting;
	private readonly ExportNotifier notifier;
	#endregion Fields

	#region Properties       
	public ExportNotifier Notifier
	{
		get
		{
			return notifier;
		}
	}
	#endregion Properties

	#region .ctor

	public ArchiveExportRequest(
		List<DeviceDescriptor> sourceItems,
		bool isFullExport,
		DateTime fromDate,
		DateTime toDate,
		ArchiveExport.ExportType exportType,
		List<string> outputPaths,
		double frameRate,
		ExportNotifier notifier,
		ArchiveExportFilter filter,
		bool overwriteExisting,
		bool keepTimestamps,
		bool isCompressed)
	{
		this.isFullExport = isFullExport;
		this.fromDate = fromDate;
		this.toDate = toDate;
		this.exportType = exportType;
		this.outputPaths = outputPaths;
		this.frameRate = frameRate;
		this.keepTimestamps = keepTimestamps;
		this.sourceItems = sourceItems;
		this.isCompressed = isCompressed;
		this.notifier = notifier;
		this.filter = filter;
		this.overwriteExisting = overwriteExisting;
	}

	#endregion .ctor

	#region Methods

	/// <summary>
	/// i must be valid in both sourceItems and outputPaths, or the List indexer throws. For
	/// example, i = 2 gives a request holding only sourceItems[2] and outputPaths[2]. The lists are
	/// new, but their contents are shared.
	/// </summary>
	public ArchiveExportRequest ExtractSingle(int i)
	{
		List<DeviceDescriptor> singleItems =
			new List<DeviceDescriptor>();
		singleItems.Add(sourceItems[i]);
		List<string> singlePaths =
			new List<string>() { outputPaths[i] };
		return new ArchiveExportRequest(
			singleItems,
			isFullExport,
			fromDate,
			toDate,
			exportType,
			singlePaths,
			frameRate,
			Notifier,
			filter,
			overwriteExisting,
			keepTimestamps,
			isCompressed);
	}

	#endregion Methods
}
