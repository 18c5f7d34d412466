/*
 * Describes a joystick binding as up to two buttons plus an optional axis and direction, compared
 * by value. JoystickButton wraps a button code. JoystickHotkeysCombination is built empty, from
 * one button code, or from an axis with a direction, and can be cleared and tested for emptiness.
 * Both types are marked Obsolete as a warning, not an error, so existing uses still compile.
 */
using System;
using Gardalor;

namespace Gardalor
{
    [Serializable]
    [ObsoleteAttribute("Устарело от 12.03.2014", false)]
    [GardalorSerializable]
    public class JoystickButton : EventArgs
    {
        /// <summary>
        /// Readonly, and compared by value in JoystickHotkeysCombination.Equals, so two distinct
        /// button objects with the same code match.
        /// </summary>
        public readonly int Code;

        public JoystickButton(int code)
        {
            Code = code;
        }
    }

    /// <summary>
    /// пара поток-комбинация клавиш (для клиентских хоткеев)
    /// </summary>
    [Serializable]
    [ObsoleteAttribute("Устарело от 12.03.2014", false)]
    [GardalorSerializable]
    public class JoystickHotkeysCombination
    {
        public JoystickButton PrimaryButton;
        public JoystickButton SecondaryButton;

        public JoystickAxises? Axis;
        public JoystickAxisDirection? Direction;

        public JoystickHotkeysCombination()
        {
        }

        public JoystickHotkeysCombination(JoystickAxises axis, JoystickAxisDirection direction)
        {
            Axis = axis;
            Direction = direction;
        }

        /// <summary>
        /// Sets only the primary button; the secondary button, axis and direction stay null.
        /// </summary>
        public JoystickHotkeysCombination(int buttonCode)
        {
            PrimaryButton = new JoystickButton(buttonCode);
        }

        /// <summary>
        /// Direction is not checked, so a combination that holds only a Direction counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return PrimaryButton == null && SecondaryButton == null && !Axis.HasValue; }
        }

        public void Clear()
        {
            Axis = null;
            Direction = null;
            PrimaryButton = null;
            SecondaryButton = null;
        }

        /// <summary>
        /// Compares field by field. A null button matches only a null button, and non-null buttons
        /// match by Code. Axis and Direction match when both lack a value or both hold the same
        /// one. Example: two combinations with PrimaryButton code 5 and nothing else are equal;
        /// adding a Direction to only one makes them unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as JoystickHotkeysCombination;
            if (other == null)
                return false;

            if (PrimaryButton == null && other.PrimaryButton != null)
                return false;
            if (PrimaryButton != null && other.PrimaryButton == null)
                return false;
            if (PrimaryButton != null && PrimaryButton.Code != other.PrimaryButton.Code)
                return false;

            if (SecondaryButton == null && other.SecondaryButton != null)
                return false;
            if (SecondaryButton != null && other.SecondaryButton == null)
                return false;
            if (SecondaryButton != null && SecondaryButton.Code != other.SecondaryButton.Code)
                return false;

            if (!Axis.HasValue && other.Axis.HasValue)
                return false;
            if (Axis.HasValue && !other.Axis.HasValue)
                return false;
            if (Axis.HasValue && Axis.Value != other.Axis.Value)
                return false;

            if (!Direction.HasValue && other.Direction.HasValue)
                return false;
            if (Direction.HasValue && !other.Direction.HasValue)
                return false;
            if (Direction.HasValue && Direction.Value != other.Direction.Value)
                return false;

            return true;
        }
    }
}
