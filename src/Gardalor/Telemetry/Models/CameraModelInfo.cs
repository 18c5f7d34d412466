/*
 * Pairs a camera brand and model with the number of cameras that use them.
 */
using System;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class CameraModelInfo
    {
        public CameraModelInfo(string brand, string model, int camerasCount)
        {
            Brand = brand;
            Model = model;
            this.CamerasCountWithThisModel = camerasCount;
        }
        public string Brand { get; }
        public string Model { get; }
        /// <summary>
        /// Brand and Model are read-only, but the count has a public setter and can be changed
        /// after construction.
        /// </summary>
        public int CamerasCountWithThisModel { get; set; }
    }
}
