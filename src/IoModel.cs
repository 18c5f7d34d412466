/*
 * Wraps an IoObject, an input or output of a device, as a map object model. ChannelId, IoNumber,
 * IoType and Name read and write straight through to the wrapped object, while the I/O state,
 * channel and brand name live on the model. The state starts from the object's channel and is
 * replaced by UpdateIoState only when channel, number and type all match. State and type changes
 * raise the IoStateChanged and IoTypeChanged events, and ObjectType maps the I/O type to Sensor or
 * Relay.
 */
using System;
using Gardalor.Config;
using Gardalor.Gis;
using Gardalor.Gis.Mapsui.Sample.Primitives.DataLayers;
using Gardalor.Gis.Primitives;
using Gardalor.Gis.Primitives.Models.Objects;

/// <summary>
/// Модель входа/выхода УО
/// </summary>
public sealed class IoModel : ObjectModel2, IChangeNotifier
{
    /// <summary>
    /// Raised on every real IoState change, and by RefreshIoState without any change.
    /// </summary>
    public event EventHandler IoStateChanged;

    public event EventHandler IoTypeChanged;

    private ChannelIoState _ioState;

    private String _devTypeBrandName;

    public IoModel(IoObject ioObject)
    {
        base.BaseObject = ioObject;
        // The initial state is built from the wrapped object's channel id and assigned through the
        // setter.
        this.IoState = new ChannelIoState(ioObject.ChannelId);
    }

    /// <summary>
    /// Состояние Вх/Вых
    /// </summary>
    public ChannelIoState IoState
    {
        get
        {
            return this._ioState;
        }
        set
        {
            // When the values are equal under ==, neither PropertyChanged nor IoStateChanged is
            // raised.
            if (value == this._ioState)
            {
                return;
            }
            this._ioState = value;
            this.OnPropertyChanged("IoState");
            this.OnIoStateChanged();
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.IoObject.Name"/>
    /// </summary>
    public String Name
    {
        get
        {
            return ((IoObject)(Object)base.BaseObject).Name;
        }
        set
        {
            IoObject ioObject = (IoObject)(Object)base.BaseObject;
            // An unchanged name is not written back and raises no notification.
            if (ioObject.Name == value)
            {
                return;
            }
            ioObject.Name = value;
            this.OnPropertyChanged("Name");
        }
    }

    public SecChannel SecChannel
    {
        get;
        set;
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

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.IoObject.ChannelId"/>
    /// </summary>
    public Guid ChannelId
    {
        get
        {
            return ((IoObject)(Object)base.BaseObject).ChannelId;
        }
        set
        {
            ((IoObject)(Object)base.BaseObject).ChannelId = value;
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.IoObject.IoNumber"/>
    /// </summary>
    public Int32 IoNumber
    {
        get
        {
            return ((IoObject)(Object)base.BaseObject).IoNumber;
        }
        set
        {
            ((IoObject)(Object)base.BaseObject).IoNumber = value;
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.IoObject.IoType"/>
    /// </summary>
    public IoType IoType
    {
        get
        {
            return ((IoObject)(Object)base.BaseObject).IoType;
        }
        set
        {
            ((IoObject)(Object)base.BaseObject).IoType = value;
            // Raised on every assignment, even an unchanged one, and without PropertyChanged,
            // although ObjectType depends on this value.
            this.OnIoTypeChanged();
        }
    }

    public override ObjectType ObjectType
    {
        get
        {
            IoType ioType = this.IoType;
            // Sensor maps to Sensor and Relay to Relay. Any other IoType value falls through to
            // the exception, so reading ObjectType requires one of those two.
            if (ioType != IoType.Sensor)
            {
                if (ioType == IoType.Relay)
                {
                    return ObjectType.Relay;
                }
            }
            else
            {
                return ObjectType.Sensor;
            }
            throw new InvalidOperationException("Not specified type IO");
        }
    }

    public override Boolean IsSameAs(ObjectModel2 other)
    {
        if (!(other is IoModel))
        {
            return false;
        }
        IoModel io = (IoModel)(Object)other;
        // All three must match. For example, a sensor and a relay with the same channel and number
        // are different models.
        return this.ChannelId.Equals(io.ChannelId) && this.IoNumber == io.IoNumber
                                                   && this.IoType == io.IoType;
    }

    public override void UpdateIoState(ChannelIoState ioState)
    {
        // GroupModel forwards each state to every child, so this filter is what lets only the
        // matching input or output take it.
        if (ioState.IoType != this.IoType || ioState.IoNumber != this.IoNumber || !ioState.ChannelId.Equals(this.ChannelId))
        {
            return;
        }
        this.IoState = ioState;
    }

    public override void Accept(IObjectModelVisitor visitor)
    {
        visitor.Visit(this);
    }

    public void RefreshIoState()
    {
        // Lets subscribers re-read the current state without changing it and without raising
        // PropertyChanged.
        this.OnIoStateChanged();
    }

    private void OnIoStateChanged()
    {
        EventHandler eventHandler = this.IoStateChanged;
        eventHandler?.Invoke(this, EventArgs.Empty);
    }

    private void OnIoTypeChanged()
    {
        EventHandler eventHandler = this.IoTypeChanged;
        eventHandler?.Invoke(this, EventArgs.Empty);
    }
}
