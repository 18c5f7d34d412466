/*
 * Declares the raw event for an SSL certificate reset: it is saved, listed under server events,
 * excluded from scenarios and given a fixed localized description.
 */
using System;
using System.Runtime.InteropServices;
using Localization;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие сброса SSL-сертификата.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.All, "SslCertificateWasReset", EventGenerationFrequency.Massive)]
    [EventTreePath("EventTree.Server",
        "EventTree.ServerEvents")]
    [EventNotUseInScenarios]
    [EventLocalizedName("UnifiedLog.SslCertificateWasResetEventName")]
    [Guid("1CDC5260-10AE-4402-995F-411C0B68F001")]
    public class SslCertificateWasResetEvent : RawEvent
    {
        /// <inheritdoc />
        public override Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // Unlike in the episode events, the string is passed straight to EventTextDescription
            // instead of being wrapped in an ExtendedText list.
            return new Events.EventTextDescription(Strings.UnifiedLog.EventDescriptions.SslCertificateWasResetDescription);
        }
    }   
}
