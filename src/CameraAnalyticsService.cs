/*
 * Exposes a single TemperatureProviderRegistry, created with the service, as its camera analytics
 * provider.
 */
using Gardalor;
using Gardalor.Analysis;

public class CameraAnalyticsService : IService, IVideoAnalyticDependency
{
    public ICameraAnalyticsProvider AnalyticsProvider
    {
        get { return _analyticsProvider; }
    }

    private readonly ICameraAnalyticsProvider _analyticsProvider = new TemperatureProviderRegistry();
}
