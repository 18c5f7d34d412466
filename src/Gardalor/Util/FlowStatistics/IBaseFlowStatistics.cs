namespace Gardalor.Util.FlowStatistics
{
	/// <summary>
	/// Base flow statistics for measurements.
	/// </summary>
	/// <typeparam name="T">type of flow chunks</typeparam>
    public interface IBaseFlowStatistics<in T>
    {
		/// <summary>
		/// Added current T to measurements.
		/// </summary>
		/// <param name="rawValue">Represents chunk.</param>
        void Add(T rawValue);
		/// <summary>
		/// Shows whether period current actual or not.
		/// </summary>
		/// <param name="actualPeriodMs">Size period of time over which measurements are made.</param>
        bool IsStatisticsActual(int actualPeriodMs = 5000);
		/// <summary>
		/// Shows average measurement value.
		/// </summary>
        double Avg { get; }
    }
}
