public interface IScheduleItem {
    //вернет true если указанное время в UTC принадлежит настройке.
    bool IsSheduled(System.DateTime utcTime, Gardalor.Config.SelectedStatus status);

    int Priority { get; }

    /// <summary>
    /// Executes the item for a channel, passing caller-defined state and returning a result object.
    /// </summary>
    object Execute(int index, System.Guid channelId, object state);
}
