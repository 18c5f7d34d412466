/*
 * Supplies a time that may be absent, as a nullable DateTime.
 */
using System;

public interface IDateTimeProvider {
    DateTime? GetOptionalTime();
}
