/*
 * Signals invalid search parameters. It takes only a message and shows that text to the user
 * unchanged.
 */
using System;
using Localization;

namespace Gardalor.ActiveDirectory.Exceptions
{
    /// <summary>
    /// Неверные параметры поиска
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class WrongSearchParamsException : ActiveDirectoryException
    {
        public WrongSearchParamsException(string message) : base(message)
        {
        }

        public override string LocalizedMessage => Message;
    }
}
