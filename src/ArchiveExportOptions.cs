/*
 * Holds the settings for an archive export: the cameras with their output file names, the format,
 * scaling, watermark, encryption, signing, time zone, and the header, trailer and compression
 * switches. Every value is fixed at construction except AllowOverwrite, which stays settable.
 * ForSingleEntry narrows a multi-camera option set to one camera and its file name and carries the
 * shared settings over.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;

public class ArchiveExportOptions
{
	private bool _allowOverwrite;
	private readonly bool _includeHeader;
	private readonly bool _includeTrailer;
	private readonly ExportType _format;
	/// <summary>
	/// Stored by reference from the constructor, so later changes the caller makes to this list
	/// show through FileNames.
	/// </summary>
	private readonly List<string> _fileNames;
	private readonly double _scaleFactor;
	private readonly bool _exportToOneFile;
	/// <summary>
	/// ForSingleEntry pairs entry i with file name i, so this list and _fileNames are expected to
	/// line up by position.
	/// </summary>
	private readonly List<ExportCameraInfo> _entries;
	private readonly EncryptionCredentials _selection;
	private readonly bool _useSigning;
	private readonly bool _compressOutput;
	private readonly TimeZoneInfo _exportTimeZone;
	private readonly WatermarkInfo _nameFormat;

	public ArchiveExportOptions(List<ExportCameraInfo> entries, bool allowOverwrite, ExportType format, List<string> fileNames, double scaleFactor, WatermarkInfo nameFormat,
		EncryptionCredentials selection, TimeZoneInfo timezone, bool useSigning, bool exportToOneFile, bool includeHeader, bool includeTrailer = false, bool compressOutput = false)
	{
		// Goes through the property setter, the only member that can change after construction.
		AllowOverwrite = allowOverwrite;
		_format = format;
		_fileNames = fileNames;
		_scaleFactor = scaleFactor;
		_exportToOneFile = exportToOneFile;
		_entries = entries;
		_includeHeader = includeHeader;
		_includeTrailer = includeTrailer;
		_exportTimeZone = timezone;
		_nameFormat = nameFormat;
		_selection = selection;
		_useSigning = useSigning;
		_compressOutput = compressOutput;
	}

	#region public Properties

	public bool AllowOverwrite
	{
		get { return _allowOverwrite; }
		set { _allowOverwrite = value;  }
	}

	public bool IncludeHeader
	{
		get { return _includeHeader; }
	}

	public bool IncludeTrailer
	{
		get { return _includeTrailer; }
	}

	/// <summary>
	/// Export type.
	/// </summary>
	public ExportType Format
	{
		get { return _format; }
	}

	public List<string> FileNames
	{
		get { return _fileNames; }
	}

	public double ScaleFactor
	{
		get { return _scaleFactor; }
	}

	/// <summary>
	/// Use only one file for all video.
	/// </summary>
	public bool ExportToOneFile
	{
		get { return _exportToOneFile; }
	}

	/// <summary>
	/// Camera list.
	/// </summary>
	public List<ExportCameraInfo> Entries
	{
		get { return _entries; }
	}

	public EncryptionCredentials Selection
	{
		get { return _selection; }
	}

	/// <summary>
	/// Use signing.
	/// </summary>
	public bool UseSigning
	{
		get { return _useSigning; }
	}

	public bool CompressOutput
	{
		get { return _compressOutput; }
	}

	/// <summary>
	/// Time zone.
	/// </summary>
	public TimeZoneInfo ExportTimeZone
	{
		get { return _exportTimeZone; }
	}

	public WatermarkInfo NameFormat
	{
		get { return _nameFormat; }
	}

	#endregion public Properties

	/// <summary>
	/// Creates a new instance of the ArchiveExportOptions class based on the selected camera.
	/// </summary>
	/// <param name="index">Index of the camera.</param>
	/// <returns>ArchiveExportOptions.</returns>
	public ArchiveExportOptions ForSingleEntry(int index)
	{
		// index must be valid for both Entries and FileNames, or the list indexer throws
		// ArgumentOutOfRangeException.
		var cameraList = new List<ExportCameraInfo> { Entries[index] };
		var exportPath = new List<string> { FileNames[index] };

		// For example, index 2 of a three-camera set yields options holding only Entries[2] and
		// FileNames[2], with the format, scale, watermark, encryption, time zone and other passed
		// settings copied over.
		return new ArchiveExportOptions(cameraList, AllowOverwrite, Format,
			exportPath, ScaleFactor, NameFormat, Selection,
			ExportTimeZone, UseSigning, ExportToOneFile, IncludeHeader, IncludeTrailer);
	}
}
