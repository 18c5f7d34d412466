/// <summary>
/// Сетевые настройки
/// </summary>
public class SecuritySettings
{
    /// <summary>
    /// </summary>
    /// <param name="isEnabled">[Optional] Разрешить аутентификацию. </param>
    /// <param name="threshold">[Optional] Устанавливает количество одновременных подключений с одного IP адреса.
    /// Используется для защиты от DoS атаки.
    /// Когда клиент подсоединяется, сервер добавляет IP адрес клиента в список текущих подключений. Если количество подключений с одного IP ОДНОВРЕМЕННО превысит указанное значение, то клиенту отказано в доступе и он получит соответствующое сообщение.
    /// При отсоединении клиента сервер удаляет его IP адрес из списка текущих подключений. Можно установить значение,равное 0, при этом IP адрес не будет добавляться в список, и сервер не будет блокировать коннект с одного IP.
    /// Значения-по-умолчанию 10.
    /// Дополнительно: это NewConnectionsPerIpLimit (а не MaxConnectionsPerIpLimit) смотреть   http://serverfault.com/questions/258322/about-the-differences-between-maxspermin-and-maxconpersource
    /// </param>
    public SecuritySettings(bool isEnabled, int threshold)
    {
        // Both values are stored as given and never change afterwards. No validation happens here.
        _isEnabled = isEnabled;
        // Any int is accepted, including negatives. Per the doc above, 0 means connections from
        // one IP are not counted or blocked.
        _threshold = threshold;
    }

    /// <summary>
    /// Разрешить аутентификацию.
    /// </summary>
    public bool IsEnabled
    {
        get { return _isEnabled; }
    }

    /// <summary>
    /// Устанавливает количество одновременных подключений с одного IP адреса.
    /// Используется для защиты от DoS атаки.
    /// Когда клиент подсоединяется, сервер добавляет IP адрес клиента в список текущих подключений. Если количество подключений с одного IP ОДНОВРЕМЕННО превысит указанное значение, то клиенту отказано в доступе и он получит соответствующее сообщение.
    /// При отсоединении клиента сервер удаляет его IP адрес из списка текущих подключений. Можно установить значение,равное 0, при этом IP адрес не будет добавляться в список, и сервер не будет блокировать коннект с одного IP.
    /// Значения-по-умолчанию 10.
    /// Дополнительно: это NewConnectionsPerIpLimit (а не MaxConnectionsPerIpLimit) смотреть   http://serverfault.com/questions/258322/about-the-differences-between-maxspermin-and-maxconpersource
    /// </summary>
    public int Threshold
    {
        get { return _threshold; }
    }

    /// <summary>
    /// These readonly fields make an instance immutable once built, so one instance can be handed
    /// to many workers without change.
    /// </summary>
    readonly bool _isEnabled;
    readonly int _threshold;
}
