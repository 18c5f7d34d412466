using System;

namespace Gardalor.Search
{
    /// <summary>
    /// What every archive search asks: the time range and how many objects to find.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SearchParams
    {
        public DateTime fromTime;
        public DateTime toTime;
        public int objectsNum;

        public SearchParams(DateTime fromTime, DateTime toTime, int objectsNum)
        {
            this.fromTime = fromTime;
            this.toTime = toTime;
            this.objectsNum = objectsNum;
        }
    }
}
