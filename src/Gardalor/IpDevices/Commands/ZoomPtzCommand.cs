using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Change zoom
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ZoomPtzCommand : PtzCommand
    {
        /// <summary>
        /// The zoom step is relative and fixed once built: 3 zooms in by three steps, -3 zooms out
        /// by three.
        /// </summary>
        private readonly int zoomStep;

        /// <summary>
        /// default creator
        /// </summary>
        /// <param name="zoomStep"></param>
        public ZoomPtzCommand(int zoomStep)
        {
            this.zoomStep = zoomStep;
        }

        /// <summary>
        /// Значение, на которое необходимо перетащить зум. Положительные числа - увеличить зум, отрицательные - уменьшить.
        /// </summary>
        public int ZoomStep
        {
            get { return zoomStep; }
        }
    }
}
