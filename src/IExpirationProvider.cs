/*
 * Supplies an expiration date as a nullable DateTime.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IExpirationProvider
{
    DateTime? GetExpirationDate();
}
