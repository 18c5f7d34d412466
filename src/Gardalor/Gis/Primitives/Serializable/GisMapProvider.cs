/*
 * Map provider choice, each with a Description key; OpenStreetMap, at 0, is the default.
 */
using System;
using System.ComponentModel;

namespace Gardalor.Gis.Primitives.Serializable
{
    public enum GisMapProvider
    {
        [Description("GUI.GIS.MainView.OsmMapProvider")]
        OpenStreetMap = 0,

        [Description("GUI.GIS.MainView.GoogleMapProvider")]
        GoogleMap = 1
    }
}
