public interface ISchedulePolicy {
    System.Boolean IsScheduled(System.DateTime start, System.DateTime end, System.Double value);
    System.Boolean IsScheduled(System.Int32 index, System.Double value);
}
