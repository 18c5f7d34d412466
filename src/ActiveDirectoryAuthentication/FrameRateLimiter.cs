/*
 * Judges each frame time against the configured rate using a sliding frame counter. The time is
 * added first, and the measured rate is then compared with the limit. Commit is called only when
 * the frame is accepted.
 */
using System;

namespace ActiveDirectoryAuthentication
{
    public class FrameRateLimiter : FrameIntervalFilter
    {
        private readonly SlidingFrameCounter frameCounter;

        public FrameRateLimiter(double rate) : base(rate)
        {
            frameCounter = new SlidingFrameCounter(50, GetRate());
        }

        /// <summary> 
        /// Превышена ли частота кадров
        /// </summary>
        public override bool IsRateExceeded(DateTime ifTime)
        {
            try
            {
                frameCounter.AddFrameTime(ifTime);

                // When the rate is over the limit, it returns true without calling Commit.
                if (frameCounter.GetFrameRate() > GetRate())
                    return true;

                frameCounter.Commit();
                return false;
            }
            catch (Exception ex)
            {
                // On any error the counter is cleared and the frame is accepted.
                frameCounter.Reset();
                ErrorLogger.Error(ex, "Error processing time frame");
                return false;
            }
        }
    }
}
