using System;
using Gardalor.DecodingSystem;

/// <summary>
/// Picks the sample with the highest RealDataProbability and returns its uid, recording when each
/// position was selected and deselected. If the current choice is still the best more than 7
/// seconds after it was selected, its probability is zeroed and the next best takes over.
/// Initialize must run before SelectGuid. The time arrays are created only on the first Initialize
/// call, so they keep the length of the first sample array. Nothing but SelectPosition writes
/// selectionEndTimes.
/// </summary>
public class TagSelector
{
    private MotionSample[] samples;
    private DateTime[] selectionStartTimes;
    private DateTime[] selectionEndTimes;
    private int currentPosition = -1;


    public void Initialize(MotionSample[] newSamples)
    {
        if (selectionStartTimes == null) selectionStartTimes = new DateTime[newSamples.Length];
        if (selectionEndTimes == null) selectionEndTimes = new DateTime[newSamples.Length];
        samples = newSamples;
    }


    //вычисляет индекс позиции с наибольшей вероятностью
    private int FindMostProbablePosition()
    {
        var lMaxProbability = 0.0;
        int lPosition = -1;


        for (var i = 0; i < samples.Length; i++)
        {
            if (samples[i].RealDataProbability > lMaxProbability)
            {
                lMaxProbability = samples[i].RealDataProbability;
                lPosition = i;
            }
        }

        if (lPosition >= 0)
        {
            return lPosition;
        }
        else
        {
            return -1;
        }
    }


    /// <summary>
    /// Stamps the end time of the previous position, if any, and the start time of the new one,
    /// both from DateTime.Now.
    /// </summary>
    private void SelectPosition(int position)
    {
        if (this.currentPosition >= 0)
        {
            selectionEndTimes[this.currentPosition] = DateTime.Now;
        }

        this.currentPosition = position;
        selectionStartTimes[this.currentPosition] = DateTime.Now;
    }


    public System.Guid SelectGuid()
    {
        int lPositionWithMaxProbability = FindMostProbablePosition();

        if (lPositionWithMaxProbability >= 0)
        {
            if (lPositionWithMaxProbability == this.currentPosition)
            {
                // The sample's Time is compared with a DateTime.Now stamp, so both must use the
                // same local clock.
                if (((samples[lPositionWithMaxProbability].Time - selectionStartTimes[lPositionWithMaxProbability]).TotalSeconds) > 7)
                {
                    // Zeroing the held probability makes the next search skip this position.
                    samples[lPositionWithMaxProbability].RealDataProbability = 0;

                    lPositionWithMaxProbability = FindMostProbablePosition();

                    // If no other sample qualifies, control falls through to the end and still
                    // returns the current position's uid.
                    if (lPositionWithMaxProbability >= 0)
                    {
                        SelectPosition(lPositionWithMaxProbability);

                        return samples[lPositionWithMaxProbability].uid;
                    }
                }
                else
                {
                    return samples[lPositionWithMaxProbability].uid;
                }
            }
            else
            {
                SelectPosition(lPositionWithMaxProbability);

                return samples[lPositionWithMaxProbability].uid;
            }
        }

        // Only before any position has been selected does this return Guid.Empty.
        if (this.currentPosition == -1)
        {
            return Guid.Empty;
        }

        return samples[this.currentPosition].uid;
    }
}
