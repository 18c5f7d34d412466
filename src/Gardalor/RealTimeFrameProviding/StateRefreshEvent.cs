using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие - необходимо отправить клиенту признаки о сотоянии системы.
    /// Обычно формируется в ответ на некий запрос со стороны клиента.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StateRefreshEvent : RawEvent
    {
        /// <summary>
        /// No payload; the state to send is gathered by whoever handles the event.
        /// </summary>
        public StateRefreshEvent()
        { }
    }
}
