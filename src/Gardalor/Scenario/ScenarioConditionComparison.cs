namespace Gardalor.Scenario
{
    using System;

    /// <summary>
    /// How a scenario condition compares an event field with its value.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum ScenarioConditionComparison
    {
        Equal,
        NotEqual,
        Like,
        Bigger,
        BiggerOrEqual,
        Smaller,
        SmallerOrEqual
    }
}
