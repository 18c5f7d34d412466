/*
 * Holds one device's settings: id, name, DVR flag, rotation mode, device type id, sound flag and,
 * optionally, fish-eye correction data. Every setter is private and the fish-eye fields are
 * readonly, so nothing changes after construction; the short constructor leaves the three fish-eye
 * values null.
 */
using System;
using Gardalor.Config;
using Gardalor.GUI;

public class DeviceDescriptor
{
    private readonly byte[] _fishEyeServerSettings;
    private readonly PluginVisualizerParams _fishEyeVisualizerParams;
    private readonly Type _fishEyeTransformerType;

    public DeviceDescriptor(Guid id, string name, bool isDvr, RotationModes rotationMode, Guid devTypeId, bool isSoundOn)
	{
		Id = id;
		Name = name;
		IsDvr = isDvr;
		RotationMode = rotationMode;
		DeviceTypeId = devTypeId;
        IsSoundOn = isSoundOn;
    }

    /// <summary>
    /// Runs the six-value constructor first, then stores the fish-eye values; readonly fields can
    /// only be assigned in a constructor.
    /// </summary>
    public DeviceDescriptor(Guid id, string name, bool isDvr, RotationModes rotationMode, Guid devTypeId, bool isSoundOn, 
        byte[] fishEyeServerSettings, PluginVisualizerParams fishEyeVisualisatorSettings, Type fishEyeTransformerType)
            :this (id, name, isDvr, rotationMode, devTypeId, isSoundOn)
    {
        _fishEyeServerSettings = fishEyeServerSettings;
        _fishEyeVisualizerParams = fishEyeVisualisatorSettings;
        _fishEyeTransformerType = fishEyeTransformerType;
    }

	public Guid Id { get; private set; }

	public string Name { get; private set; }

	private bool _isDvr;

	public bool IsDvr
	{
		get { return _isDvr; }
		private set { _isDvr = value; }
	}

	public RotationModes RotationMode { get; private set; }

	private Guid _deviceTypeId;
	public Guid DeviceTypeId
	{
		get { return _deviceTypeId; }
		private set { _deviceTypeId = value; }
	}

    private bool _isSoundOn;
    public bool IsSoundOn
    {
        get { return _isSoundOn; }
        private set { _isSoundOn = value; }
    }

    /// <summary>
    /// Returns the same array that was passed in, so writing into it changes what every reader of
    /// this descriptor sees.
    /// </summary>
    public byte[] FishEyeServerSettings
    {
        get { return _fishEyeServerSettings; }
    }

    public PluginVisualizerParams FishEyeVisualizerParams
    {
        get { return _fishEyeVisualizerParams; }
    }

    public Type FishEyeTransformerType
    {
        get { return _fishEyeTransformerType; }
    }
}
