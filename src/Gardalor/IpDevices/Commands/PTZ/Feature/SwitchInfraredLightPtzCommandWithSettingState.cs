namespace Gardalor.IpDevices.Commands.PTZ.Feature
{
    /// <summary>
    /// Команда включения или выключения ИК-подсветки камеры.
    /// </summary>
    [System.Serializable]
    public class SwitchInfraredLightPtzCommandWithSettingState : PtzCommand
    {
        #region Variables

        /// <summary>
        /// True switches infrared light on and false switches it off.
        /// </summary>
        private readonly bool _infraredLightEnabled;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="SwitchInfraredLightPtzCommandWithSettingState"/>.
        /// </summary>
        /// <param name="infraredLightEnabled">Признак того, включить ли ИК-подсветку.</param>
        public SwitchInfraredLightPtzCommandWithSettingState(bool infraredLightEnabled)
        {
            _infraredLightEnabled = infraredLightEnabled;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Признак того, включить ли ИК-подсветку.
        /// </summary>
        public bool InfraredLightEnabled
        {
            get { return _infraredLightEnabled; }
        }

        #endregion Properties
    }
}
