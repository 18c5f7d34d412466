/*
 * Tracks one channel's connection-error flag and device status for data binding, with the channel
 * id fixed at construction. Both setters return early on an unchanged value, so PropertyChanged
 * fires only on real changes and is named after the calling property through CallerMemberName.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardalor.Gis.States;

public sealed class ChannelDeviceState : INotifyPropertyChanged
{
    private readonly Guid _channelId;
    private bool _isConnectionError;
    private DeviceStatus _deviceStatus;

    public ChannelDeviceState(Guid channelId)
    {
        _channelId = channelId;
    }

    public Guid ChannelId => _channelId;

    public bool IsConnectionError
    {
        get => _isConnectionError;
        set
        {
            if (value == _isConnectionError)
            {
                return;
            }

            _isConnectionError = value;
            OnPropertyChanged();
        }
    }
    
    public DeviceStatus DeviceStatus
    {
        get => _deviceStatus;
        set
        {
            if (value == _deviceStatus)
            {
                return;
            }

            _deviceStatus = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Every read returns a new instance with DeviceStatus set to Unknow. No handler can be
    /// attached while the initializer runs, so setting DeviceStatus there notifies no one.
    /// </summary>
    public static ChannelDeviceState DefaultDeviceState => new ChannelDeviceState(Guid.Empty)
    {
        DeviceStatus = DeviceStatus.Unknow
    };

    public event PropertyChangedEventHandler PropertyChanged;
    
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
