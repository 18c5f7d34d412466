/*
 * Disposable service whose one declared member returns a video distributor factory.
 */
using System;
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IChannelSession :
    IService,
    IDisposable
{
    IVideoDistributorFactory GetVideoDistributorFactory();
}
#pragma warning restore 1591
