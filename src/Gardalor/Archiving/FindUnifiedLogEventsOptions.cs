using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Query for unified log events in an archive. Sent to the server in UnifiedLogEventsRequest
    /// and handed to the archive's FindUnifiedLogEvents.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class FindUnifiedLogEventsOptions
    {
    }
}
