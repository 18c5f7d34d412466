/*
 * Supplies the analytics configuration through one getter.
 */
#region

using Gardalor.Analysis;

#endregion

public interface IConfigProvider
{
    AnalyticsConfig GetConfig();
}
