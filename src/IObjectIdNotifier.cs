/*
 * Raises ObjectIdChanged, passing a Guid id.
 */
using System;

public interface IObjectIdNotifier
{
    event Action<Guid> ObjectIdChanged;
}
