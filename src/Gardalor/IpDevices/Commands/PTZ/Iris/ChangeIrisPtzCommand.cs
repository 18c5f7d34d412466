namespace Gardalor.IpDevices.Commands.PTZ.Iris
{
    /// <summary>
    /// Команда изменения диафрагмы камеры.
    /// </summary>
    [System.Serializable]
    public class ChangeIrisPtzCommand : PtzCommand
    {
        #region Variables

        /// <summary>
        /// Signed iris step; the sign selects the direction of change.
        /// </summary>
        private readonly int _irisStep;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="ChangeIrisPtzCommand"/>.
        /// </summary>
        /// <param name="irisStep">Шаг изменения диафрагмы.</param>
        public ChangeIrisPtzCommand(int irisStep)
        {
            _irisStep = irisStep;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Шаг изменения диафрагмы.
        /// </summary>
        public int IrisStep
        {
            get { return _irisStep; }
        }

        #endregion Properties
    }
}
