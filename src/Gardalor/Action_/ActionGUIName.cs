using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// Имя действия, показываемое пользователю как есть.
    /// </summary>
    public class ActionGUIName : Attribute
    {
        private readonly string _value;

        public ActionGUIName(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
