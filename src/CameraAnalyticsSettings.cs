/*
 * JSON-mapped settings that pair one camera id with a list of analytic module ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class CameraAnalyticsSettings
{
    [JsonProperty("CameraId")]
    public Guid CameraId { get; set; }

    [JsonProperty("AnalyticModuleIds")]
    public List<Guid> AnalyticModuleIds { get; set; }
}
