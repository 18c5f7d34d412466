/*
 * Models the commands a joystick can trigger as a serializable class hierarchy. JoystickAction
 * gives every command a display Name taken from the localized Strings tables.
 * JoystickContiniousAction adds an Intensity for commands that act over a range, such as movement,
 * zoom, focus, archive playback and channel selection moves. Commands with a number (preset, tour,
 * map switcher template) store it at construction and append it to their Name. Intensity is marked
 * NonSerialized, so only the command type and its number survive serialization, and a deserialized
 * continuous command starts with Intensity 0.
 */
using System;
using Localization;

namespace Gardalor
{
    [Serializable]
    [GardalorSerializable]
    public abstract class JoystickAction
    {
        /// <summary>
        /// Computed on each access rather than stored, so it is not part of the serialized data.
        /// </summary>
        public abstract string Name { get; }
    }

    [Serializable]
    [GardalorSerializable]
    public abstract class JoystickContiniousAction : JoystickAction
    {
        [NonSerialized]
        protected int intensity = 0;

        /// <summary>
        /// No range check: any int, including a negative one, is accepted and returned unchanged.
        /// </summary>
        public int Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }
    }

    /// <summary>
    /// Each continuous action that follows supplies only its own localized Name; it shares
    /// Intensity from the base and holds no other state.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class MoveUpJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.MoveUpJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class MoveDownJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.MoveDownJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class MoveLeftJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.MoveLeftJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class MoveRightJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.MoveRightJoystickAction;
            }
        }
    }

    /// <summary>
    /// Zoom and focus pairs are continuous like the movement actions, so each carries its own
    /// Intensity.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ZoomInJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ZoomInJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ZoomOutJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ZoomOutJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class FocusFarJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.FocusFarJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class FocusNearJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.FocusNearJoystickAction;
            }
        }
    }

    /// <summary>
    /// Discrete action: it derives from JoystickAction directly, so it has no Intensity.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class AutoFocusJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.AutoFocusJoystickAction;
            }
        }
    }

    /// <summary>
    /// The preset number has no setter, so it is fixed at construction and is serialized along with
    /// the type.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PresetJoystickAction : JoystickAction
    {
        private int presetNum;

        public int PresetNum
        {
            get { return presetNum; }
        }

        /// <summary>
        /// No parameterless constructor is declared, so every instance carries an explicit number;
        /// any int is accepted.
        /// </summary>
        public PresetJoystickAction(int num)
        {
            presetNum = num;
        }

        public override string Name
        {
            // Example: with preset number 3 the name is the localized preset label, a space, then
            // 3; a negative number prints with its minus sign.
            get { return string.Format("{0} {1}", Strings.Common.JoystickDefinitions.PresetJoystickAction, presetNum); }
        }
    }

    /// <summary>
    /// Same shape as PresetJoystickAction, with the number naming a tour and appended to the tour
    /// label.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SetTourJoystickAction : JoystickAction
    {
        private int tourNum;

        public int TourNum
        {
            get { return tourNum; }
        }

        public SetTourJoystickAction(int num)
        {
            tourNum = num;
        }

        public override string Name
        {
            get { return string.Format("{0} {1}", Strings.Common.JoystickDefinitions.SetTourJoystickAction, tourNum); }
        }
    }

    /// <summary>
    /// Same shape again, holding a template number; its Name reads the SecMapSwitcherJoystickAction
    /// string key.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SetMapSwitcherJoystickAction : JoystickAction
    {
        private int templateNum;

        public int TemplateNum
        {
            get { return templateNum; }
        }

        public SetMapSwitcherJoystickAction(int num)
        {
            templateNum = num;
        }

        public override string Name
        {
            get { return string.Format("{0} {1}", Strings.Common.JoystickDefinitions.SecMapSwitcherJoystickAction, templateNum); }
        }
    }

    /// <summary>
    /// This and the following discrete actions up to FullscreenModeJoystickAction carry no data
    /// beyond their type.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SwitchChannelModeJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.SwitchChannelModeJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class SwitchModeJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.SwitchModeJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class UserAlarmJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.UserAlarmJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class SwitchManualRecordJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.SwitchManualRecordJoystickAction;
            }
        }
    }

    /// <summary>
    /// Archive playback in either direction is continuous and carries an Intensity, while the
    /// single-frame steps further down are discrete.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PlayArchiveForwardJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.PlayArchiveForwardJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class PlayArchiveBackwardJoystickAction : JoystickContiniousAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.PlayArchiveBackwardJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ArchiveNextFrameJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ArchiveNextFrameJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ArchivePrevFrameJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ArchivePrevFrameJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class FullscreenModeJoystickAction : JoystickAction
    {
        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.FullscreenModeJoystickAction;
            }
        }
    }

    /// <summary>
    /// Empty abstract base that groups the four channel selection directions, so one type check
    /// matches any of them; it adds nothing to JoystickContiniousAction.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class ChangeChannelSelectionJoystickAction : JoystickContiniousAction
    {

    }

    [Serializable]
    [GardalorSerializable]
    public class ChangeChannelSelectionLeftJoystickAction : ChangeChannelSelectionJoystickAction
    {
        /// <summary>
        /// Leaves intensity at 0, the same result as passing forceOnce false.
        /// </summary>
        public ChangeChannelSelectionLeftJoystickAction()
        {
            
        }
        /// <summary>
        /// With forceOnce true, intensity is set to Int32.MaxValue, the largest value it can hold;
        /// with false it stays 0. The value is not serialized, so it exists only on the instance
        /// created here.
        /// </summary>
        public ChangeChannelSelectionLeftJoystickAction(bool forceOnce)
        {
            if(forceOnce)
                intensity = Int32.MaxValue;
        }

        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ChangeChannelSelectionLeftJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ChangeChannelSelectionUpJoystickAction : ChangeChannelSelectionJoystickAction
    {
        /// <summary>
        /// Same two constructors as the left direction, with the same forceOnce rule.
        /// </summary>
        public ChangeChannelSelectionUpJoystickAction()
        {
            
        }
        public ChangeChannelSelectionUpJoystickAction(bool forceOnce)
        {
            if (forceOnce)
                intensity = Int32.MaxValue;
        }

        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ChangeChannelSelectionUpJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ChangeChannelSelectionRightJoystickAction : ChangeChannelSelectionJoystickAction
    {
        public ChangeChannelSelectionRightJoystickAction()
        {
            
        }
        /// <summary>
        /// Same forceOnce rule as the left direction: true stores Int32.MaxValue, false leaves 0.
        /// </summary>
        public ChangeChannelSelectionRightJoystickAction(bool forceOnce)
        {
            if (forceOnce)
                intensity = Int32.MaxValue;
        }

        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ChangeChannelSelectionRightJoystickAction;
            }
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ChangeChannelSelectionDownJoystickAction : ChangeChannelSelectionJoystickAction
    {
        public ChangeChannelSelectionDownJoystickAction()
        {
            
        }
        /// <summary>
        /// Same forceOnce rule as the other three directions.
        /// </summary>
        public ChangeChannelSelectionDownJoystickAction(bool forceOnce)
        {
            if (forceOnce)
                intensity = Int32.MaxValue;
        }

        public override string Name
        {
            get
            {
                return Strings.Common.JoystickDefinitions.ChangeChannelSelectionDownJoystickAction;
            }
        }
    }
}
