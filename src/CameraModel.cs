/*
 * Wraps a CameraObject as a map object model. ChannelId and Azimuth read and write straight
 * through to the wrapped object, while the rotation flag, alarm and device states, channel and
 * brand name live on the model. Alarm and device states are accepted only when their ChannelId
 * matches the camera's, and two camera models count as the same when their channel ids match.
 */
using System;
using Gardalor.Config;
using Gardalor.Gis;
using Gardalor.Gis.Mapsui.Sample.Primitives.DataLayers;
using Gardalor.Gis.Primitives;
using Gardalor.Gis.Primitives.Models.Objects;

/// <summary>
/// Модель прибора с видеопотоком
/// </summary>
public sealed class CameraModel : ObjectModel2, IChangeNotifier
{
    private bool _isAzimuthRotating;

    private ChannelAlarmState _alarmState;

    private ChannelDeviceState _deviceState;

    private String _devTypeBrandName;

    /// <summary>
    /// Вращается ли камера на данный момент?
    /// </summary>
    public Boolean IsAzimuthRotating
    {
        get
        {
            return this._isAzimuthRotating;
        }
        set
        {
            // Unlike AlarmState and DeviceState, this raises the notification on every assignment,
            // even when the value is unchanged.
            this._isAzimuthRotating = value;
            this.OnPropertyChanged("IsAzimuthRotating");
        }
    }

    /// <summary>
    /// Filled by CameraExclusionRule from the channels configuration, and null when the channel is
    /// missing there.
    /// </summary>
    public SecChannel SecChannel
    {
        get;
        set;
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.CameraObject.ChannelId"/>
    /// </summary>
    public Guid ChannelId
    {
        get
        {
            // The cast relies on the constructor having stored a CameraObject; any other
            // BaseObject throws InvalidCastException.
            return ((CameraObject)(object)base.BaseObject).ChannelId;
        }
        set
        {
            ((CameraObject)(object)base.BaseObject).ChannelId = value;
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.CameraObject.Azimuth"/>
    /// </summary>
    public Int32 Azimuth
    {
        get
        {
            return ((CameraObject)(object)base.BaseObject).Azimuth;
        }
        set
        {
            ((CameraObject)(object)base.BaseObject).Azimuth = value;
        }
    }

    public ChannelAlarmState AlarmState
    {
        get
        {
            return this._alarmState;
        }
        set
        {
            // When the new value equals the current one under ==, nothing is stored and no
            // PropertyChanged is raised.
            if (value == this._alarmState)
            {
                return;
            }
            this._alarmState = value;
            this.OnPropertyChanged("AlarmState");
        }
    }

    /// <summary>
    /// Есть ли проблемы со связью с данным объектом?
    /// </summary>
    public ChannelDeviceState DeviceState
    {
        get
        {
            return this._deviceState;
        }
        set
        {
            if (value == this._deviceState)
            {
                return;
            }
            this._deviceState = value;
            this.OnPropertyChanged("DeviceState");
        }
    }

    public String DevTypeBrandName
    {
        get
        {
            return this._devTypeBrandName;
        }
        set
        {
            this._devTypeBrandName = value;
        }
    }

    public override ObjectType ObjectType
    {
        get
        {
            return ObjectType.Camera;
        }
    }

    public CameraModel(CameraObject cameraObject)
    {
        base.BaseObject = cameraObject;
        this.AlarmState = ChannelAlarmState.DefaultAlarmState;
        this.DeviceState = ChannelDeviceState.DefaultDeviceState;
    }

    public override void Accept(IObjectModelVisitor visitor)
    {
        // The call resolves to the visitor's CameraModel overload, so a GroupModel visitor adds
        // the camera and copies its alarm and connection flags upward.
        visitor.Visit(this);
    }

    public override Boolean TryApplyState(ChannelAlarmState alarmState)
    {
        // A false result lets a group offer the state to its other children. For example, a state
        // for channel A applied to a camera on channel B changes nothing.
        if (!alarmState.ChannelId.Equals(this.ChannelId))
        {
            return false;
        }
        this.AlarmState = alarmState;
        return true;
    }

    public override Boolean TryApplyState(ChannelDeviceState deviceState)
    {
        if (!deviceState.ChannelId.Equals(this.ChannelId))
        {
            return false;
        }
        this.DeviceState = deviceState;
        return true;
    }

    public Boolean HasChannelId(Guid channelId)
    {
        return this.ChannelId.Equals(channelId);
    }

    public override Boolean IsSameAs(ObjectModel2 other)
    {
        if (!(other is CameraModel))
        {
            return false;
        }
        CameraModel camera = (CameraModel)(Object)other;
        // Azimuth and the states play no part, so two models of one channel are the same even at
        // different angles.
        return this.ChannelId.Equals(camera.ChannelId);
    }

    public override Boolean MatchesChannelId(Guid channelId)
    {
        // Same comparison as HasChannelId, exposed through the base type's contract.
        return this.ChannelId.Equals(channelId);
    }
}
