/*
 * Models a map grouping object as a tree node whose children are the object models built from the
 * wrapped object's Objects list. ObjectsModels and that list are kept in step when children are
 * added and removed. IncludedObjectsCount sums the children's counts, so nested groups count
 * everything below them. The group also acts as a visitor: children Accept it to be appended and
 * to raise its alarm and connection flags. Alarm, device and I/O states are pushed down to every
 * child, and when the last child is removed GroupEmptied is raised.
 */
using Gardalor.Gis;
using Gardalor.Gis.Mapsui.Sample.Primitives.DataLayers;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Модель сгруппированного объекта
/// </summary>
public sealed class GroupModel : ObjectModel2, IObjectModelVisitor
{
    /// <summary>
    /// Raised with the group itself as both sender and argument, after RemoveObjectModel leaves it
    /// without children.
    /// </summary>
    public event EventHandler<ObjectModel2> GroupEmptied;

    private ChannelStatus _groupInfoState;

    private Boolean _isCreatingViewsAvailable;

    /// <summary>
    /// Example: a group holding a nested group with count 3 and another child with count 1 reports
    /// 4.
    /// </summary>
    private Int32 _includedObjectsCount;

    /// <summary>
    /// Runs parallel to the wrapped GroupingObject's Objects list; AddObjectModel and
    /// RemoveObjectModel change both so they stay aligned.
    /// </summary>
    private List<ObjectModel2> _objectsModels;

    public ChannelStatus GroupInfoState
    {
        get
        {
            return this._groupInfoState;
        }
        set
        {
            if (value == this._groupInfoState)
            {
                return;
            }
            this._groupInfoState = value;
            this.OnPropertyChanged("GroupInfoState");
        }
    }

    public Boolean IsCreatingViewsAvailable
    {
        get
        {
            return this._isCreatingViewsAvailable;
        }
        set
        {
            this._isCreatingViewsAvailable = value;
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.GroupingObject.Zoom"/>
    /// </summary>
    public Double Zoom
    {
        get
        {
            return ((GroupingObject)(Object)base.BaseObject).Zoom;
        }
        set
        {
            ((GroupingObject)(Object)base.BaseObject).Zoom = value;
        }
    }

    /// <summary>
    /// Перенаправляет на <see cref="P:Gardalor.Gis.GroupingObject.Objects"/>
    /// </summary>
    public List<BaseObject> Objects
    {
        get
        {
            return ((GroupingObject)(Object)base.BaseObject).Objects;
        }
        set
        {
            ((GroupingObject)(Object)base.BaseObject).Objects = value;
        }
    }

    /// <summary>
    /// Количество объектов, которое включает данный сгруппированный объект (включая вложенные сгруппированные объекты)
    /// </summary>
    public override Int32 IncludedObjectsCount
    {
        get
        {
            return this._includedObjectsCount;
        }
        set
        {
            if (value == this._includedObjectsCount)
            {
                return;
            }
            this._includedObjectsCount = value;
            this.OnPropertyChanged("IncludedObjectsCount");
        }
    }

    public List<ObjectModel2> ObjectsModels
    {
        get
        {
            return this._objectsModels;
        }
        set
        {
            this._objectsModels = value;
        }
    }

    public GroupModel(GroupingObject groupingObject)
    {
        this.GroupInfoState = new ChannelStatus();
        this.ObjectsModels = new List<ObjectModel2>();
        base.BaseObject = groupingObject;
        // The current user's permission is read once here and is not refreshed afterwards.
        this.IsCreatingViewsAvailable = SessionContext.CurrentUser.Group.CanCreateViews;
        // The wrapped Objects list already holds these objects, so only the model list is filled
        // here. No alarm or connection flags are propagated at this point, unlike the Visit path.
        foreach (ObjectModel2 objectModel in Enumerable.Select<BaseObject, ObjectModel2>(groupingObject.Objects, (BaseObject baseObject) =>
        {
            return baseObject.CreateObjectModel(baseObject);
        }))
        {
            this.ObjectsModels.Add(objectModel);
            // The count grows through the setter, so each added child can raise PropertyChanged.
            this.IncludedObjectsCount += objectModel.IncludedObjectsCount;
        }
    }

    public override ObjectModel2 RemoveObjectModel(ObjectModel2 objectModel)
    {
        ObjectModel2 removed = null;
        // The search is delegated down the tree. The first child that returns a non-null model
        // ends the loop, and that returned model is the one taken out below.
        foreach (ObjectModel2 child in this.ObjectsModels)
        {
            removed = child.RemoveObjectModel(objectModel);
            if (removed != null)
            {
                break;
            }
        }
        if (removed == null)
        {
            return null;
        }
        // Each group on the path subtracts the same removed count, so ancestors stay consistent.
        // At levels where the model is not a direct child, both List.Remove calls find nothing and
        // leave the lists as they are.
        this.IncludedObjectsCount -= removed.IncludedObjectsCount;
        this.ObjectsModels.Remove(removed);
        ((GroupingObject)(Object)base.BaseObject).Objects.Remove(removed.BaseObject);
        // The event only reports the empty group; this method does not detach it from its parent.
        if (!Enumerable.Any<ObjectModel2>(this.ObjectsModels))
        {
            this.OnGroupEmptied(this);
        }
        return removed;
    }

    public void Visit(ObjectModel2 objectModel)
    {
        // Other model types are only appended and do not affect the group's flags.
        this.AddObjectModel(objectModel);
    }

    /// <summary>
    /// Реализация <see cref="T:IObjectModelVisitor"/>
    /// </summary>
    public void Visit(CameraModel camera)
    {
        this.AddObjectModel(camera);
        // The Visit overloads only ever raise the flags; they are lowered only by
        // UpdateGroupState.
        if (camera.AlarmState.IsAlarmed)
        {
            this.GroupInfoState.IsAlarmed = true;
        }
        if (camera.DeviceState.IsConnectionError)
        {
            this.GroupInfoState.IsConnectionError = true;
        }
    }

    public void Visit(GroupModel group)
    {
        this.AddObjectModel(group);
        if (group.GroupInfoState.IsAlarmed)
        {
            this.GroupInfoState.IsAlarmed = true;
        }
        if (group.GroupInfoState.IsConnectionError)
        {
            this.GroupInfoState.IsConnectionError = true;
        }
    }

    public override void Accept(IObjectModelVisitor visitor)
    {
        visitor.Visit(this);
    }

    /// <summary>
    /// Возвращет <see langword="true"/> если ChannelId камеры, ioIsAlarmCamera либо AdditionalChannelId тревожной камеры равен ChannelId <paramref name="alarmState"/>
    /// </summary>
    public override Boolean TryApplyState(ChannelAlarmState alarmState)
    {
        // Every child is tried with no early exit, since more than one child, nested groups
        // included, can hold the same channel.
        Boolean applied = false;
        foreach (ObjectModel2 child in this.ObjectsModels)
        {
            if (child.TryApplyState(alarmState))
            {
                applied = true;
            }
        }
        if (applied)
        {
            // The group flag follows the applied state but stays raised while another child is
            // still alarmed.
            this.UpdateGroupState(alarmState);
        }
        return applied;
    }

    public override Boolean TryApplyState(ChannelDeviceState deviceState)
    {
        Boolean applied = false;
        foreach (ObjectModel2 child in this.ObjectsModels)
        {
            if (child.TryApplyState(deviceState))
            {
                applied = true;
            }
        }
        if (applied)
        {
            // The connection flag takes the applied state's value directly, without looking at the
            // other children.
            this.UpdateGroupState(deviceState);
        }
        return applied;
    }

    public override void UpdateIoState(ChannelIoState ioState)
    {
        // Every child gets the state unfiltered; IoModel checks channel, number and type itself.
        foreach (ObjectModel2 child in this.ObjectsModels)
        {
            child.UpdateIoState(ioState);
        }
    }

    private void UpdateGroupState(ChannelDeviceState deviceState)
    {
        this.GroupInfoState.IsConnectionError = deviceState.IsConnectionError;
    }

    private void UpdateGroupState(ChannelAlarmState alarmState)
    {
        // The loop in TryApplyState has already updated the children, so this scan sees the new
        // states. Only cameras and nested groups count, so an IoModel child never keeps the flag
        // raised.
        this.GroupInfoState.IsAlarmed = alarmState.IsAlarmed || Enumerable.Any<ObjectModel2>(this.ObjectsModels, (ObjectModel2 c) =>
        {
            return (c is CameraModel && ((CameraModel)c).AlarmState.IsAlarmed) || (c is GroupModel && ((GroupModel)c).GroupInfoState.IsAlarmed);
        });
    }

    private void AddObjectModel(ObjectModel2 objectModel)
    {
        // Appends to both lists so they stay aligned, then adds the child's count through the
        // notifying setter.
        this.ObjectsModels.Add(objectModel);
        ((GroupingObject)(Object)base.BaseObject).Objects.Add(objectModel.BaseObject);
        this.IncludedObjectsCount += objectModel.IncludedObjectsCount;
    }

    private void OnGroupEmptied(ObjectModel2 objectModel)
    {
        // Copying the delegate to a local means a handler that unsubscribes concurrently cannot
        // change what is invoked here.
        EventHandler<ObjectModel2> eventHandler = this.GroupEmptied;
        eventHandler?.Invoke(this, objectModel);
    }
}
