namespace Gardalor.IpDevices.Commands.PTZ.Position
{
    /// <summary>
    /// Команда перемещения камеры в абсолютное положение.
    /// </summary>
    [System.Serializable]
    public class SetAbsolutePositionPtzCommand : PtzCommand
    {
        #region Variables

        /// <summary>
        /// Pan target in whole degrees.
        /// </summary>
        private readonly int _panAbsolutePositionInDegrees;
        private readonly int _tiltAbsolutePositionInDegrees;
        /// <summary>
        /// Absolute zoom factor; the unit depends on the device.
        /// </summary>
        private readonly int _zoomAbsoluteFactor;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Конструктор для команды типа <seealso cref="SetAbsolutePositionPtzCommand"/>.
        /// </summary>
        /// <param name="panAbsolutePositionInDegrees">Абсолютный поворот по горизонтали в градусах.</param>
        /// <param name="tiltAbsolutePositionInDegrees">Абсолютный наклон по вертикали в градусах.</param>
        /// <param name="zoomAbsoluteFactor">Абсолютный коэффициент увеличения.</param>
        public SetAbsolutePositionPtzCommand(int panAbsolutePositionInDegrees, int tiltAbsolutePositionInDegrees, int zoomAbsoluteFactor)
        {
            _panAbsolutePositionInDegrees = panAbsolutePositionInDegrees;
            _tiltAbsolutePositionInDegrees = tiltAbsolutePositionInDegrees;
            _zoomAbsoluteFactor = zoomAbsoluteFactor;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Абсолютный поворот по горизонтали в градусах.
        /// </summary>
        public int PanAbsolutePositionInDegrees
        {
            get { return _panAbsolutePositionInDegrees; }
        }

        /// <summary>
        /// Абсолютный наклон по вертикали в градусах.
        /// </summary>
        public int TiltAbsolutePositionInDegrees
        {
            get { return _tiltAbsolutePositionInDegrees; }
        }

        /// <summary>
        /// Абсолютный коэффициент увеличения.
        /// </summary>
        public int ZoomAbsoluteFactor
        {
            get { return _zoomAbsoluteFactor; }
        }

        #endregion Properties
    }
}
