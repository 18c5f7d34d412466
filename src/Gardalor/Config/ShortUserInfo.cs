using System;

namespace Gardalor.Config
{
    /// <summary>
    /// A user's id, login and display name, as the common configuration lists its users.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ShortUserInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
