/*
 * Contract with two setters, one for a last-activity DateTime and one for a label string.
 */
using System;

public interface ITimeSynchronizer
{
    void SetLastActivity(DateTime lastActivityTimeout);

    void SetLabel(string domainName);
}
