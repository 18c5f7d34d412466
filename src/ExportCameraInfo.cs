using System;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.GUI;

/// <summary>
/// The class describes the object allowing to initiate export archive from the source.
/// </summary>
public class ExportCameraInfo
{
	/// <summary>
	/// This constructor leaves all fish-eye settings null.
	/// </summary>
	public ExportCameraInfo(Guid id, string name, bool isDvr, RotationModes rotationMode, Guid devTypeId, bool isSoundOn,
		TimeZoneInfo timeZone, TimeInterval exportUtcTimeInterval)
	{
		Id = id;
		Name = name;
		IsDvr = isDvr;
		RotationMode = rotationMode;
		DeviceTypeId = devTypeId;
		IsSoundOn = isSoundOn;
		TimeZone = timeZone;
		// The interval is stored as given. Its name marks it as UTC, while TimeZone describes the
		// source's own zone.
		ExportUtcTimeInterval = exportUtcTimeInterval;
	}

	/// <summary>
	/// This overload sets the common fields through the other constructor, then adds the fish-eye
	/// server settings, view settings and transformer type.
	/// </summary>
	public ExportCameraInfo(Guid id, string name, bool isDvr, RotationModes rotationMode, Guid devTypeId, bool isSoundOn,
		TimeZoneInfo timeZone, byte[] fishEyeServerSettings, PluginVisualizerParams fishEyeVisualisatorSettings, Type fishEyeTransformerType,
		TimeInterval exportUtcTimeInterval) : this(id, name, isDvr, rotationMode, devTypeId, isSoundOn, timeZone, exportUtcTimeInterval)
	{
		FishEyeServerSettings = fishEyeServerSettings;
		FishEyeVisualisatorSettings = fishEyeVisualisatorSettings;
		FishEyeTransformerType = fishEyeTransformerType;
	}

	/// <summary>
	/// Gets source Id.
	/// </summary>
	public Guid Id { get; }

	/// <summary>
	/// Gets source name.
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// Gets a value indicating whether the source is DVR (True), otherwise (False).
	/// </summary>
	public bool IsDvr { get; }

	/// <summary>
	/// Gets the rotation mode.
	/// </summary>
	public RotationModes RotationMode { get; }

	/// <summary>
	/// Gets source type Id.
	/// </summary>
	public Guid DeviceTypeId { get; }

	/// <summary>
	/// Gets a value determining whether the source sound is on (True), otherwise (False).
	/// </summary>
	public bool IsSoundOn { get; }

	/// <summary>
	/// Gets the time interval for export.
	/// </summary>
	public TimeInterval ExportUtcTimeInterval { get; }

	/// <summary>
	/// Gets the server settings for fish eye playback.
	/// </summary>
	public byte[] FishEyeServerSettings { get; }

	/// <summary>
	/// Gets the view settings for fish eye playback.
	/// </summary>
	public PluginVisualizerParams FishEyeVisualisatorSettings { get; }

	/// <summary>
	/// Gets the transformer type for fish eye playback.
	/// </summary>
	public Type FishEyeTransformerType { get; }

	/// <summary>
	/// Gets the source time zone.
	/// </summary>
	public TimeZoneInfo TimeZone { get; }
}
