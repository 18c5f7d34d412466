using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions
{
    /// <summary>
    /// A user ran one of the user scenarios; the unified log names the event by the scenario
    /// (UserScenariosEventHelper).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("623609F1-77EE-41DE-A1AC-EE40E648C1C4")]
    public class UserScenariosEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        public string ScenarioName;
    }
}
