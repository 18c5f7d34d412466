namespace Gardalor.Scenario
{
    using System;

    /// <summary>
    /// Limits on running a scenario action, saved with it; an action saved before they existed
    /// gets an empty set (ScenarioAction).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ScenarioRunRestrictions
    {
    }
}
