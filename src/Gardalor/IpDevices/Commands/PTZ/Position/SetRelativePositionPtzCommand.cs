namespace Gardalor.IpDevices.Commands.PTZ.Position
{
    /// <summary>
    /// Команда относительного перемещения камеры.
    /// </summary>
    [System.Serializable]
    public class SetRelativePositionPtzCommand : PtzCommand
    {
        #region Variables

        /// <summary>
        /// Pan offset in whole degrees; its sign gives the direction.
        /// </summary>
        private readonly int _panRelativePositionInDegrees;
        private readonly int _tiltRelativePositionInDegrees;
        /// <summary>
        /// Zoom change expressed as a unitless factor, not in degrees.
        /// </summary>
        private readonly int _zoomRelativeFactor;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="SetRelativePositionPtzCommand"/>.
        /// </summary>
        /// <param name="panRelativePositionInDegrees">Относительный поворот по горизонтали в градусах.</param>
        /// <param name="tiltRelativePositionInDegrees">Относительный наклон по вертикали в градусах.</param>
        /// <param name="zoomRelativeFactor">Относительный коэффициент увеличения.</param>
        public SetRelativePositionPtzCommand(int panRelativePositionInDegrees, int tiltRelativePositionInDegrees, int zoomRelativeFactor)
        {
            _panRelativePositionInDegrees = panRelativePositionInDegrees;
            _tiltRelativePositionInDegrees = tiltRelativePositionInDegrees;
            _zoomRelativeFactor = zoomRelativeFactor;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Относительный поворот по горизонтали в градусах.
        /// </summary>
        public int PanRelativePositionInDegrees
        {
            get { return _panRelativePositionInDegrees; }
        }

        /// <summary>
        /// Относительный наклон по вертикали в градусах.
        /// </summary>
        public int TiltRelativePositionInDegrees
        {
            get { return _tiltRelativePositionInDegrees; }
        }

        /// <summary>
        /// Относительный коэффициент увеличения.
        /// </summary>
        public int ZoomRelativeFactor
        {
            get { return _zoomRelativeFactor; }
        }

        #endregion Properties
    }
}
