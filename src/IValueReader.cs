/*
 * Disposable reader that returns one float value per call.
 */
using System;

using Gardalor;
using Gardalor.Sound;
using Gardalor.RealTimeFrameProviding;


public interface IValueReader : IDisposable
{
    float ReadValue();
}
