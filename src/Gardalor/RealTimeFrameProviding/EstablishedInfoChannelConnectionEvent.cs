/*
 * Local-only serializable event holding a single flag behind a plain get/set property.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [EventLocalOnly]
    public class EstablishedInfoChannelConnectionEvent : RawEvent
    {
        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize, and the flag
        /// then stays false.
        /// </summary>
        [OptionalField]
        private bool _isJustStarted;

        public bool IsJustStarted
        {
            get
            {
                return this._isJustStarted;
            }

            set
            {
                this._isJustStarted = value;
            }
        }
    }
}
