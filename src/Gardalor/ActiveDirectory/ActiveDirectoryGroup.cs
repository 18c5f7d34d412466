using System;
using System.Runtime.Serialization;
using Gardalor.Config;

namespace Gardalor.ActiveDirectory
{
    /// <summary>
    /// Группа Active Directory, добавленная в конфигурацию как пользователь: any member of the group in its domain signs
    /// in with the group's user group and Id (a user of the directory who is not configured by name).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ActiveDirectoryGroup : User
    {
        private string _groupName;
        private string _domain;
        [OptionalField]
        private string _objectSid;

        public ActiveDirectoryGroup(string groupName, string domain, string objectSid)
        {
            _groupName = groupName;
            _domain = domain;
            _objectSid = objectSid;
            Name = groupName + "@" + domain;
        }

        /// <summary>
        /// The group's name in the directory.
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
        }

        public string Domain
        {
            get { return _domain; }
        }

        /// <summary>
        /// The group's security identifier in the directory; empty for groups added by older versions.
        /// </summary>
        public string ObjectSid
        {
            get { return _objectSid; }
        }

        public override bool IsExternal { get { return true; } }
    }
}
