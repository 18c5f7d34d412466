/*
 * Picks which tracked region a camera follows: the region with the highest positive Score, kept
 * until it has been followed for more than 7 seconds, after which its score is zeroed and the next
 * best region is chosen.
 */
using System;

public class TrackIdSelector
{
    private int camFollowed = -1;
    private MotionRegion[] regions;
    private DateTime[] followStartTimes;
    private DateTime[] followEndTimes;
    public void SetTrackedObjects(MotionRegion[] objects)
    {
        // The time arrays are sized only on the first call and indexed by region position, so
        // later region arrays must be no longer than the first one.
        if (followStartTimes == null)
            followStartTimes = new DateTime[objects.Length];
        if (followEndTimes == null)
            followEndTimes = new DateTime[objects.Length];
        regions = objects;
    }

    private int FindBestIndex()
    {
        // Scores of 0 or below never win, so -1 means that no region has a positive score.
        double bestScore = 0.0;
        int result = -1;
        for (int i = 0; i < regions.Length; i++)
        {
            if (this.regions[i].Score > bestScore)
            {
                bestScore = this.regions[i].Score;
                result = i;
            }
        }
        return result;
    }
    private void Follow(int index)
    {
        if (camFollowed >= 0)
            followEndTimes[camFollowed] = DateTime.Now;
        camFollowed = index;
        followStartTimes[camFollowed] = DateTime.Now;
    }
    public Guid GetCurrentTrackId()
    {
        int index = this.FindBestIndex();
        if (index >= 0)
        {
            if (index == camFollowed)
            {
                // Elapsed time is the region's ExpiryTime minus the moment following began; a
                // start at t with expiry at t + 8 s gives 8 s and forces a switch.
                if ((this.regions[index].ExpiryTime - followStartTimes[index]).TotalSeconds > 7.0)
                {
                    this.regions[index].Score = 0.0;
                    index = this.FindBestIndex();
                    if (index != -1)
                    {
                        this.Follow(index);
                        return this.regions[index].TrackId;
                    }
                    // When no other region has a positive score, the current region is kept even
                    // though its score is now 0.
                    if (camFollowed == -1)
                        return Guid.Empty;
                    return this.regions[camFollowed].TrackId;
                }
            }
            // Follow restarts the start time, so it runs only when another region is chosen.
            if (index != camFollowed)
                this.Follow(index);
            return this.regions[index].TrackId;
        }
        else if (camFollowed == -1 || camFollowed >= regions.Length)
            return Guid.Empty;
        else
            return this.regions[camFollowed].TrackId;
    }
}
