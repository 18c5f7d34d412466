/*
 * Reports two integer counts: an active one and a total one.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface ICounterProvider
{
    int ActiveCount();

    int TotalCount();
}
#pragma warning restore 1591
