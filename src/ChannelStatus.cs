/*
 * Holds two bindable flags, connection error and alarm, without any identifier. Each setter
 * ignores a value equal to the current one. Otherwise it stores the value and raises
 * PropertyChanged, named by CallerMemberName, so listeners see only real changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

public sealed class ChannelStatus : INotifyPropertyChanged
{
    private bool _isConnectionError;
    private bool _isAlarmed;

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
    
    public event PropertyChangedEventHandler PropertyChanged;
    
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
