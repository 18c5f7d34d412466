/*
 * Versioned component that reports no version: Version is always null.
 */
namespace ActiveDirectoryAuthentication
{
    using System;

    using Gardalor;
    using Gardalor.RealTimeFrameProviding;

    using GisLogging;

    public class UnversionedComponent : IVersionedComponent, IAuthStateListener
    {
        public Version Version => null;
    }
}
