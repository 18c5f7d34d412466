using Gardalor.IpDevices.Commands.PTZ;

namespace Gardalor.IpDevices.Commands.PTZ
{
    /// <summary>
    /// Команда, на включения режима подсветки на камере.
    /// </summary>
    [System.Serializable]
    public class BackLightModePtzCommand : PtzCommand
    {
        #region Variables

        /// <summary>
        /// True turns backlight on and false turns it off.
        /// </summary>
        private readonly bool _backLightModeEnabled;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="BackLightModePtzCommand"/>.
        /// </summary>
        /// <param name="backLightModeEnabled">Признак того, включить ли подсветку.</param>
        public BackLightModePtzCommand(bool backLightModeEnabled)
        {
            _backLightModeEnabled = backLightModeEnabled;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Признак того,включить ли подсветку.
        /// </summary>
        public bool BackLightModeEnabled
        {
            get { return _backLightModeEnabled; }
        }

        #endregion Properties
    }
}
