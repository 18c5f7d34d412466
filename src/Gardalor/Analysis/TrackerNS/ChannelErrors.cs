namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Lists error codes for channel calls, with ceSuccess as zero.
    /// </summary>
    public enum ChannelErrors
    {
        ceSuccess = 0,
        /// <summary>
        /// The nonzero codes are distinct powers of two: 1, 2, 4 and 8.
        /// </summary>
        ceNotExists = 1,
        ceRepeatedCall = 2,
        ceNullReference = 4,
        ceWrongParams = 8
    }
}
