/*
 * Tracks one channel's alarm state for data binding. The channel id is fixed at construction. The
 * alarm flag, time and info raise PropertyChanged only when a new value differs from the stored
 * one, and the event carries the property's name through CallerMemberName. AlarmEventId is stored
 * without any notification, so listeners are not told when it changes. Instances come from the
 * constructor, from CreateForChannel, or from DefaultAlarmState.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public sealed class ChannelAlarmState : INotifyPropertyChanged
{
    private readonly Guid _channelId;
    private bool _isAlarmed;
    private DateTime _dateTime;
    private string _alarmInfo;
    private Guid _alarmEventId;

    public ChannelAlarmState(Guid channelId)
    {
        _channelId = channelId;
    }

    public Guid ChannelId => _channelId;

    public bool IsAlarmed
    {
        get => _isAlarmed;
        set
        {
            if (value == _isAlarmed)
            {
                return;
            }

            _isAlarmed = value;
            OnPropertyChanged();
        }
    }

    public DateTime DateTime
    {
        get => _dateTime;
        set
        {
            if (value == _dateTime)
            {
                return;
            }

            _dateTime = value;
            OnPropertyChanged();
        }
    }
    
    public string AlarmInfo
    {
        get => _alarmInfo;
        set
        {
            if (value == _alarmInfo)
            {
                return;
            }
            _alarmInfo = value;
            OnPropertyChanged();
        }
    }
    
    public Guid AlarmEventId
    {
        get => _alarmEventId;
        set => _alarmEventId = value;
    }
    
    public static ChannelAlarmState CreateForChannel(Guid channelId)
    {
        return new ChannelAlarmState(channelId);
    }
    
    /// <summary>
    /// Each read builds a new object, so two reads never share values or subscribers.
    /// </summary>
    public static ChannelAlarmState DefaultAlarmState => new ChannelAlarmState(Guid.Empty);

    public event PropertyChangedEventHandler PropertyChanged;
    
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
