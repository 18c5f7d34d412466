using Gardalor.IpDevices.Commands.PTZ;

namespace Gardalor.IpDevices.Commands.PTZ
{
    /// <summary>
    /// Команда, на установку Ч\Б режима камеры.
    /// </summary>
    [System.Serializable]
    public class BlackAndWhiteModePtzCommand : PtzCommand
    {
        #region Variables

        /// <summary>
        /// True turns black-and-white mode on and false turns it off.
        /// </summary>
        private readonly bool _blackWhiteModeEnabled;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="BlackAndWhiteModePtzCommand"/>.
        /// </summary>
        /// <param name="blackWhiteModeEnabled">Признак того,включить ли черно-белый режим.</param>
        public BlackAndWhiteModePtzCommand(bool blackWhiteModeEnabled)
        {
            _blackWhiteModeEnabled = blackWhiteModeEnabled;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Признак того,включить ли черно-белый режим.
        /// </summary>
        public bool BlackWhiteModeEnabled
        {
            get { return _blackWhiteModeEnabled; }
        }

        #endregion Properties
    }
}
