/*
 * Holds a channel's identity and settings; the private setters are assigned only in the
 * constructor, so values stay fixed after construction.
 */
using System;

using Gardalor.Config;

public class ChannelInfo
{
    public Guid Id { get; private set; }
    public string Name { get; private set; }
    public bool IsDvr { get; private set; }
    public RotationModes RotationMode { get; private set; }
    public Guid DevTypeId { get; private set; }
    public bool IsSoundOn { get; private set; }

    public ChannelInfo(Guid id, string name, bool isDvr, RotationModes rotationMode, Guid devTypeId, bool isSoundOn)
    {
        Id = id;
        Name = name;
        IsDvr = isDvr;
        RotationMode = rotationMode;
        DevTypeId = devTypeId;
        IsSoundOn = isSoundOn;
    }
}
