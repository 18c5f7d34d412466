using System;
using System.ComponentModel;
using Gardalor.Gis;
using Gardalor.Gis.Primitives.Models.Objects;

/// <summary>
/// Модель объекта плана: оборачивает сохраняемый <see cref="Gardalor.Gis.BaseObject"/> и принимает
/// состояния каналов. Одиночный объект считается за один и ни одного вложенного не содержит.
/// </summary>
public abstract class ObjectModel2 : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Сохраняемый объект плана, из которого построена модель.
    /// </summary>
    public BaseObject BaseObject { get; protected set; }

    public virtual ObjectType ObjectType
    {
        get { return ObjectType.Base; }
    }

    /// <summary>
    /// Количество объектов, которое включает данная модель; группа переопределяет его суммой своих.
    /// </summary>
    public virtual Int32 IncludedObjectsCount { get; set; } = 1;

    public abstract void Accept(IObjectModelVisitor visitor);

    /// <summary>
    /// Returns this model when it is the same object as objectModel, otherwise null; a group searches
    /// its children instead.
    /// </summary>
    public virtual ObjectModel2 RemoveObjectModel(ObjectModel2 objectModel)
    {
        return IsSameAs(objectModel) ? this : null;
    }

    public virtual Boolean IsSameAs(ObjectModel2 other)
    {
        return ReferenceEquals(this, other);
    }

    public virtual Boolean MatchesChannelId(Guid channelId)
    {
        return false;
    }

    /// <summary>
    /// Returns true when the model took the state; a model with no video channel takes none.
    /// </summary>
    public virtual Boolean TryApplyState(ChannelAlarmState alarmState)
    {
        return false;
    }

    public virtual Boolean TryApplyState(ChannelDeviceState deviceState)
    {
        return false;
    }

    /// <summary>
    /// Only models of inputs and outputs take an IO state; the rest ignore it.
    /// </summary>
    public virtual void UpdateIoState(ChannelIoState ioState)
    {
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
