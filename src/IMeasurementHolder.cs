public interface IMeasurementHolder
{
    IAbstractIndex Unit { get; }

    double Value { get; }

    string Label { get; }
}
