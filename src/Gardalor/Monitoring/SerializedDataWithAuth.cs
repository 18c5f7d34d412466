/*
 * Generic wrapper that pairs a payload of type T with a login and password. All three are set
 * once, since their setters are private.
 */
using System;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class SerializedDataWithAuth<T>
    {
        public string Login { get; private set; }
        public string Password { get; private set; }
        public T Data { get; private set; }

        public SerializedDataWithAuth(string login, string password, T data)
        {
            Login = login;
            Password = password;
            Data = data;
        }
    }
}
