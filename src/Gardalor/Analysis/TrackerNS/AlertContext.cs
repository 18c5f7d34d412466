/*
 * Serializable holder of three alert-state booleans, carried per track as
 * OneTrackBuilder.AlertProcessorContext.
 */
using System;
using System.Windows;
using CommonTools;
using CommonTools.CS2CppWrapper.Scenarios.Tracker;
using ImageProcessNS;
using Localization;

namespace Gardalor.Analysis.TrackerNS
{
    [Serializable]
    public class AlertContext
    {
        public bool IsAlertNow;
        public bool IsAlertWasRaised;
        public bool IsIntersectedAlready;
    }

}
