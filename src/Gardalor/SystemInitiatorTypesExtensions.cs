using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public static class SystemInitiatorTypesExtensions
    {
        /// <summary>
        /// The system initiator of this type (SystemInitiatorFactory).
        /// </summary>
        public static EventInitiator GetInitiator(this SystemInitiatorTypes type)
        {
            return SystemInitiatorFactory.GetInitiator(type);
        }
    }
}
