/*
 * Holds which analytic modules are assigned to one camera, read from and written to JSON under
 * keys named after its properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class CameraAnalyticsConfig
{
    private Guid _cameraId;
    /// <summary>
    /// Stays null until it is set or deserialized.
    /// </summary>
    private List<Guid> _analyticModuleIds;

    [JsonProperty("CameraId")]
    public Guid CameraId
    {
        get { return _cameraId; }
        set { _cameraId = value; }
    }

    [JsonProperty("AnalyticModuleIds")]
    public List<Guid> AnalyticModuleIds
    {
        get { return _analyticModuleIds; }
        set { _analyticModuleIds = value; }
    }
}
