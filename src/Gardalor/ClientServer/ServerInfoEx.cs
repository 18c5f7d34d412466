using System;

namespace Gardalor.ClientServer
{
  /// <summary>
  /// Adds per-connection data to ServerInfo; its new fields are OptionalField, so streams without
  /// them still deserialize.
  /// </summary>
  [Serializable]
  [GardalorSerializable]
  public class ServerInfoEx : ServerInfo
  {
    [System.Runtime.Serialization.OptionalField] 
    private string _clientIp;

    /// <summary>
    /// Left at 0 when the stream lacks it, which matches the "not supported" value in the property
    /// remarks.
    /// </summary>
    [System.Runtime.Serialization.OptionalField] 
    private int _configApiVersion;

    /// <summary>
    /// Для сервера
    /// будет пустой
    /// Для стримера заполняется истинным IP адресом клиента (IP адресом клиентской машины, без учёта используемого proxy).
    /// Для стримера является приближением.
    /// Будет неточным, в случае если нескольких клиентов могут иметь один и тот же истинный IP адрес (например, если используется NAT)
    /// </summary>
    public string ClientIp
    {
      get { return _clientIp; }
      set { _clientIp = value; }
    }

    /// <summary>
    /// Для сервера и стримера
    /// если клиент не поддерживает данный параметр, он равен 0
    /// </summary>
    public int ConfigurationProtocolVersion
    {
      get { return _configApiVersion; }
      set { _configApiVersion = value; }
    }
  }
}
