/*
 * Disposable meter returning the current volume as a float.
 */
using System;
using Gardalor.Logger;
using CommonTools;
using CommonTools.QoS.TimersTree;

public interface IVolumeMeter : IDisposable
{
    float GetVolume();
}
